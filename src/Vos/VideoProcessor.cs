namespace UltraViewEVP.Vos
{
    using UltraViewEVP.Configuration.Registry;

    /// <summary>
    /// A video processor working on a stream, with its configuration file and its plug-in.
    /// </summary>
    public class VideoProcessor : ConfigurationItem
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the configuration file, or null.
        /// </summary>
        public ProcessingFile ProcessingConfiguration { get; set; }

        /// <summary>
        /// Gets or sets the plug-in file, or null.
        /// </summary>
        public ProcessingFile ProcessingPlugIn { get; set; }

        /// <summary>
        /// Gets the values that two equal processors share.
        /// </summary>
        protected override object[] EqualityValues
        {
            get
            {
                return new object[] { this.Name, this.ProcessingConfiguration, this.ProcessingPlugIn };
            }
        }

        /// <summary>
        /// Writes the name and files.
        /// </summary>
        /// <param name="node">The processor's node.</param>
        internal override void WriteRegistry(VWRegistryNode node)
        {
            WriteString(node, "Name", this.Name);
            WriteItem(node, "Processing Configuration", this.ProcessingConfiguration);
            WriteItem(node, "Processing Plug-In", this.ProcessingPlugIn);
        }

        /// <summary>
        /// Reads the name and files.
        /// </summary>
        /// <param name="node">The processor's node.</param>
        internal override void ReadRegistry(VWRegistryNode node)
        {
            this.Name = ReadString(node, "Name");
            this.ProcessingConfiguration = ReadItem<ProcessingFile>(node, "Processing Configuration");
            this.ProcessingPlugIn = ReadItem<ProcessingFile>(node, "Processing Plug-In");
        }
    }
}
