namespace UltraViewEVP.Vos
{
    using System;
    using UltraViewEVP.Configuration.Registry;

    /// <summary>
    /// A serial port of the device, such as the one a PTZ controller uses; ordered by Index.
    /// </summary>
    public class SerialPort : ConfigurationItem, IComparable<SerialPort>
    {
        /// <summary>
        /// Gets or sets the port number.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Gets or sets the speed, in bits per second.
        /// </summary>
        public int BaudRate { get; set; }

        /// <summary>
        /// Gets the values that two equal ports share.
        /// </summary>
        protected override object[] EqualityValues
        {
            get
            {
                return new object[] { this.Index, this.BaudRate };
            }
        }

        /// <summary>
        /// Compares the numbers of two ports.
        /// </summary>
        /// <param name="other">The other port.</param>
        /// <returns>The order of the numbers.</returns>
        public int CompareTo(SerialPort other)
        {
            return this.Index.CompareTo(other.Index);
        }

        /// <summary>
        /// Writes the number and speed.
        /// </summary>
        /// <param name="node">The port's node.</param>
        internal override void WriteRegistry(VWRegistryNode node)
        {
            node.AddSubKey("Index", this.Index);
            node.AddSubKey("BaudRate", this.BaudRate);
        }

        /// <summary>
        /// Reads the number and speed.
        /// </summary>
        /// <param name="node">The port's node.</param>
        internal override void ReadRegistry(VWRegistryNode node)
        {
            this.Index = ReadInt(node, "Index");
            this.BaudRate = ReadInt(node, "BaudRate");
        }
    }
}
