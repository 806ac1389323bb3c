namespace UltraViewEVP.Vos
{
    using UltraViewEVP.Configuration.Registry;

    /// <summary>
    /// The PTZ controller of a camera, on a serial port of the device.
    /// </summary>
    public class PtzControl : ConfigurationItem
    {
        /// <summary>
        /// Gets or sets the number of the PTZ camera.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Gets or sets the index of the serial port it uses.
        /// </summary>
        public int SerialPortIndex { get; set; }

        /// <summary>
        /// Gets or sets the protocol, one of the schema's PTZ protocols.
        /// </summary>
        public string Protocol { get; set; }

        /// <summary>
        /// Gets the values that two equal controllers share.
        /// </summary>
        protected override object[] EqualityValues
        {
            get
            {
                return new object[] { this.Index, this.SerialPortIndex, this.Protocol };
            }
        }

        /// <summary>
        /// Writes the controller.
        /// </summary>
        /// <param name="node">The "PTZ" node.</param>
        internal override void WriteRegistry(VWRegistryNode node)
        {
            node.AddSubKey("Index", this.Index);
            node.AddSubKey("SerialPortIndex", this.SerialPortIndex);
            WriteString(node, "Protocol", this.Protocol);
        }

        /// <summary>
        /// Reads the controller.
        /// </summary>
        /// <param name="node">The "PTZ" node.</param>
        internal override void ReadRegistry(VWRegistryNode node)
        {
            this.Index = ReadInt(node, "Index");
            this.SerialPortIndex = ReadInt(node, "SerialPortIndex");
            this.Protocol = ReadString(node, "Protocol");
        }
    }
}
