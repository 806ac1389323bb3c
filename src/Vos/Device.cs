namespace UltraViewEVP.Vos
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Xml.Serialization;
    using UltraViewEVP.Configuration.Registry;

    /// <summary>
    /// Settings of the device itself.
    /// </summary>
    public class Device : ConfigurationItem
    {
        /// <summary>
        /// Initializes a new instance of the Device class.
        /// </summary>
        public Device()
        {
            this.ConfigurationTools = new List<string>();
            this.DigitalInputs = new List<DigitalInput>();
            this.DigitalOutputs = new List<DigitalOutput>();
            this.SerialPorts = new List<SerialPort>();
        }

        /// <summary>
        /// Gets or sets the name and model.
        /// </summary>
        public General General { get; set; }

        /// <summary>
        /// Gets or sets the network settings.
        /// </summary>
        public Network Network { get; set; }

        /// <summary>
        /// Gets or sets the configuration tools allowed to configure the device.
        /// </summary>
        [XmlArray("ConfigurationToolList")]
        [XmlArrayItem("ConfigurationTool")]
        public List<string> ConfigurationTools { get; set; }

        /// <summary>
        /// Gets or sets the disk space used for recording.
        /// </summary>
        public DiskSpace DiskSpace { get; set; }

        /// <summary>
        /// Gets or sets the digital inputs.
        /// </summary>
        [XmlArray("DigitalInputList")]
        [XmlArrayItem("DigitalInput")]
        public List<DigitalInput> DigitalInputs { get; set; }

        /// <summary>
        /// Gets or sets the digital outputs.
        /// </summary>
        [XmlArray("DigitalOutputList")]
        [XmlArrayItem("DigitalOutput")]
        public List<DigitalOutput> DigitalOutputs { get; set; }

        /// <summary>
        /// Gets or sets the serial ports.
        /// </summary>
        [XmlArray("SerialPortList")]
        [XmlArrayItem("SerialPort")]
        public List<SerialPort> SerialPorts { get; set; }

        /// <summary>
        /// Gets the values that two equal devices share.
        /// </summary>
        protected override object[] EqualityValues
        {
            get
            {
                return new object[] { this.General, this.Network, this.ConfigurationTools, this.DiskSpace, this.DigitalInputs, this.DigitalOutputs, this.SerialPorts };
            }
        }

        /// <summary>
        /// Writes the device's values: General, the network keys, then its lists.
        /// </summary>
        /// <param name="node">The "Surveillance Services" node.</param>
        internal override void WriteRegistry(VWRegistryNode node)
        {
            WriteItem(node, "General", this.General);
            this.Network.WriteRegistry(node);
            VWRegistryNode tools = node.AddSubNode("Configuration Tools");
            for (int i = 0; i < this.ConfigurationTools.Count; i++)
            {
                tools.AddSubKey(i.ToString(CultureInfo.InvariantCulture), this.ConfigurationTools[i]);
            }

            WriteItem(node, "Disk Space", this.DiskSpace);
            WriteList(node, "Digital Inputs", this.DigitalInputs);
            WriteList(node, "Digital Outputs", this.DigitalOutputs);
            WriteList(node, "Serial Ports", this.SerialPorts);
        }

        /// <summary>
        /// Reads the device's values.
        /// </summary>
        /// <param name="node">The "Surveillance Services" node.</param>
        internal override void ReadRegistry(VWRegistryNode node)
        {
            this.General = ReadItem<General>(node, "General");
            this.Network = new Network();
            this.Network.ReadRegistry(node);
            VWRegistryNode tools;
            if (node.SubNodes.TryGetValue("Configuration Tools", out tools))
            {
                foreach (VWRegistryKey key in tools.SubKeys.Values)
                {
                    this.ConfigurationTools.Add(key.KeyValueStr);
                }
            }

            this.DiskSpace = ReadItem<DiskSpace>(node, "Disk Space");
            this.DigitalInputs = ReadList<DigitalInput>(node, "Digital Inputs");
            this.DigitalOutputs = ReadList<DigitalOutput>(node, "Digital Outputs");
            this.SerialPorts = ReadList<SerialPort>(node, "Serial Ports");
        }
    }
}
