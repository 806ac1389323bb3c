namespace UltraViewEVP.Vos
{
    using UltraViewEVP.Configuration.Registry;

    /// <summary>
    /// Picture size of a stream.
    /// </summary>
    public class Resolution : ConfigurationItem
    {
        /// <summary>
        /// Gets or sets the width, in pixels.
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Gets or sets the height, in pixels.
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// Gets the values that two equal sizes share.
        /// </summary>
        protected override object[] EqualityValues
        {
            get
            {
                return new object[] { this.Width, this.Height };
            }
        }

        /// <summary>
        /// Writes the size into the stream's node.
        /// </summary>
        /// <param name="node">The stream's node.</param>
        internal override void WriteRegistry(VWRegistryNode node)
        {
            node.AddSubKey("Width", this.Width);
            node.AddSubKey("Height", this.Height);
        }

        /// <summary>
        /// Reads the size from the stream's node.
        /// </summary>
        /// <param name="node">The stream's node.</param>
        internal override void ReadRegistry(VWRegistryNode node)
        {
            this.Width = ReadInt(node, "Width");
            this.Height = ReadInt(node, "Height");
        }
    }
}
