namespace UltraViewEVP.Configuration.Registry
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;

    /// <summary>
    /// Virtual registry read from REGEDIT4 style text: an optional REGEDIT4 line, [FULL\PATH]
    /// section lines and "name"=value lines below them.
    /// </summary>
    public class VWRegistry
    {
        /// <summary>
        /// Path of the root node when the text holds no section.
        /// </summary>
        private const string DefaultRoot = @"HKEY_LOCAL_MACHINE\SOFTWARE\CaldaRo";

        /// <summary>
        /// Built-in default values, by section and key.
        /// </summary>
        private static readonly Dictionary<Section, Dictionary<string, string>> Defaults = new Dictionary<Section, Dictionary<string, string>>
        {
            {
                Section.RTSPManager, new Dictionary<string, string>
                {
                    { "NetworkInterface", "0" },
                    { "TcpPort", "554" },
                    { "RtpPortMin", "5000" },
                    { "RtpPortMax", "5999" },
                    { "SessionTimeout", "60" },
                    { "SessionAuth", "None" }
                }
            },
            {
                Section.VideoEquipmentManager, new Dictionary<string, string>
                {
                    { "DebugFlags", "0" }
                }
            }
        };

        /// <summary>
        /// Root node.
        /// </summary>
        private VWRegistryNode root;

        /// <summary>
        /// Initializes a new instance of the VWRegistry class.
        /// </summary>
        /// <param name="data">Registry text, may be empty.</param>
        public VWRegistry(string data)
        {
            VWRegistryNode current = null;
            foreach (string rawLine in data.Split('\n'))
            {
                string line = rawLine.Trim();
                if (line.Length == 0 || line == "REGEDIT4")
                {
                    continue;
                }

                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    string path = line.Substring(1, line.Length - 2);
                    if (this.root == null)
                    {
                        this.root = new VWRegistryNode(path);
                        current = this.root;
                    }
                    else if (path.StartsWith(this.root.FullPath + @"\"))
                    {
                        current = this.root;
                        foreach (string name in path.Substring(this.root.FullPath.Length + 1).Split('\\'))
                        {
                            current = current.AddSubNode(name);
                        }
                    }
                    else
                    {
                        throw new FormatException("Registry section outside of the root: " + line);
                    }
                }
                else if (current != null)
                {
                    ParseKey(line, current);
                }
                else
                {
                    throw new FormatException("Registry value outside of a section: " + line);
                }
            }

            if (this.root == null)
            {
                this.root = new VWRegistryNode(DefaultRoot);
            }
        }

        /// <summary>
        /// Sections that have built-in default values.
        /// </summary>
        public enum Section
        {
            /// <summary>RTSP Manager.</summary>
            RTSPManager,

            /// <summary>Video Equipment Manager.</summary>
            VideoEquipmentManager
        }

        /// <summary>
        /// Gets the node of the first section.
        /// </summary>
        public VWRegistryNode Root
        {
            get
            {
                return this.root;
            }
        }

        /// <summary>
        /// Gets the built-in default value of a key.
        /// </summary>
        /// <param name="section">Section of the key.</param>
        /// <param name="key">Key name.</param>
        /// <returns>The default value as text.</returns>
        public static string GetDefault(Section section, string key)
        {
            return Defaults[section][key];
        }

        /// <summary>
        /// Reads a "name"=value line into a node.
        /// </summary>
        /// <param name="line">The line.</param>
        /// <param name="node">Node that receives the key.</param>
        private static void ParseKey(string line, VWRegistryNode node)
        {
            int position = 0;
            string name = ReadQuoted(line, ref position);
            if (position >= line.Length || line[position] != '=')
            {
                throw new FormatException("Registry value without '=': " + line);
            }

            position++;
            if (line.Substring(position).StartsWith("dword:"))
            {
                node.AddSubKey(name, (int)uint.Parse(line.Substring(position + 6), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
            }
            else
            {
                node.AddSubKey(name, ReadQuoted(line, ref position));
            }
        }

        /// <summary>
        /// Reads a quoted, escaped text and moves past it.
        /// </summary>
        /// <param name="line">The line.</param>
        /// <param name="position">Position of the opening quote, then of what follows the closing one.</param>
        /// <returns>The text without quotes and escapes.</returns>
        private static string ReadQuoted(string line, ref int position)
        {
            if (position >= line.Length || line[position] != '"')
            {
                throw new FormatException("Registry text expected: " + line);
            }

            StringBuilder text = new StringBuilder();
            for (position++; position < line.Length; position++)
            {
                char c = line[position];
                if (c == '"')
                {
                    position++;
                    return text.ToString();
                }

                if (c == '\\' && position + 1 < line.Length)
                {
                    position++;
                    c = line[position];
                }

                text.Append(c);
            }

            throw new FormatException("Unterminated registry text: " + line);
        }
    }
}
