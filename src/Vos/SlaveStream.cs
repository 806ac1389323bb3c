namespace UltraViewEVP.Vos
{
    using UltraViewEVP.Configuration.Registry;

    /// <summary>
    /// A copy of a stream sent to another destination.
    /// </summary>
    public class SlaveStream : ConfigurationItem
    {
        /// <summary>
        /// Gets or sets the destination address.
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// Gets or sets the destination port.
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// Gets the values that two equal copies share.
        /// </summary>
        protected override object[] EqualityValues
        {
            get
            {
                return new object[] { this.Address, this.Port };
            }
        }

        /// <summary>
        /// Writes the destination.
        /// </summary>
        /// <param name="node">The copy's node.</param>
        internal override void WriteRegistry(VWRegistryNode node)
        {
            WriteString(node, "Address", this.Address);
            node.AddSubKey("Port", this.Port);
        }

        /// <summary>
        /// Reads the destination.
        /// </summary>
        /// <param name="node">The copy's node.</param>
        internal override void ReadRegistry(VWRegistryNode node)
        {
            this.Address = ReadString(node, "Address");
            this.Port = ReadInt(node, "Port");
        }
    }
}
