namespace UltraViewEVP.Vos
{
    using UltraViewEVP.Configuration.Registry;

    /// <summary>
    /// A file on the configuration tool's machine that is pushed to the device.
    /// </summary>
    public class ExternalFile : ConfigurationItem
    {
        /// <summary>
        /// Gets or sets the file name.
        /// </summary>
        public string Filename { get; set; }

        /// <summary>
        /// Gets or sets the folder that holds the file.
        /// </summary>
        public string DirectoryPath { get; set; }

        /// <summary>
        /// Gets the values that two equal files share.
        /// </summary>
        protected override object[] EqualityValues
        {
            get
            {
                return new object[] { this.Filename, this.DirectoryPath };
            }
        }

        /// <summary>
        /// Writes the name and folder.
        /// </summary>
        /// <param name="node">The file's node.</param>
        internal override void WriteRegistry(VWRegistryNode node)
        {
            WriteString(node, "Filename", this.Filename);
            WriteString(node, "DirectoryPath", this.DirectoryPath);
        }

        /// <summary>
        /// Reads the name and folder.
        /// </summary>
        /// <param name="node">The file's node.</param>
        internal override void ReadRegistry(VWRegistryNode node)
        {
            this.Filename = ReadString(node, "Filename");
            this.DirectoryPath = ReadString(node, "DirectoryPath");
        }
    }
}
