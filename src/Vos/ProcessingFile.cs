namespace UltraViewEVP.Vos
{
    using UltraViewEVP.Configuration.Registry;

    /// <summary>
    /// A file that a video processor loads, named as in the configuration's FileList.
    /// </summary>
    public class ProcessingFile : ConfigurationItem
    {
        /// <summary>
        /// Gets or sets the file name.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Gets the values that two equal files share.
        /// </summary>
        protected override object[] EqualityValues
        {
            get
            {
                return new object[] { this.FileName };
            }
        }

        /// <summary>
        /// Writes the file name.
        /// </summary>
        /// <param name="node">The file's node.</param>
        internal override void WriteRegistry(VWRegistryNode node)
        {
            WriteString(node, "FileName", this.FileName);
        }

        /// <summary>
        /// Reads the file name.
        /// </summary>
        /// <param name="node">The file's node.</param>
        internal override void ReadRegistry(VWRegistryNode node)
        {
            this.FileName = ReadString(node, "FileName");
        }
    }
}
