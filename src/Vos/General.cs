namespace UltraViewEVP.Vos
{
    using UltraViewEVP.Configuration.Registry;

    /// <summary>
    /// Name and model of the device.
    /// </summary>
    public class General : ConfigurationItem
    {
        /// <summary>
        /// Gets or sets the device name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the device model, such as ORCHID.
        /// </summary>
        public string Model { get; set; }

        /// <summary>
        /// Gets the values that two equal settings share.
        /// </summary>
        protected override object[] EqualityValues
        {
            get
            {
                return new object[] { this.Name, this.Model };
            }
        }

        /// <summary>
        /// Writes the name and model.
        /// </summary>
        /// <param name="node">The "General" node.</param>
        internal override void WriteRegistry(VWRegistryNode node)
        {
            WriteString(node, "Name", this.Name);
            WriteString(node, "Model", this.Model);
        }

        /// <summary>
        /// Reads the name and model.
        /// </summary>
        /// <param name="node">The "General" node.</param>
        internal override void ReadRegistry(VWRegistryNode node)
        {
            this.Name = ReadString(node, "Name");
            this.Model = ReadString(node, "Model");
        }
    }
}
