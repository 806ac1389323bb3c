namespace UltraViewEVP.Vos
{
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using UltraViewEVP.Configuration.Registry;

    /// <summary>
    /// The disk space that recordings use, as a list of storages.
    /// </summary>
    public class DiskSpace : ConfigurationItem
    {
        /// <summary>
        /// Initializes a new instance of the DiskSpace class.
        /// </summary>
        public DiskSpace()
        {
            this.Storages = new List<Storage>();
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the storages.
        /// </summary>
        [XmlArray("StorageList")]
        [XmlArrayItem("Storage")]
        public List<Storage> Storages { get; set; }

        /// <summary>
        /// Gets the values that two equal disk spaces share.
        /// </summary>
        protected override object[] EqualityValues
        {
            get
            {
                return new object[] { this.Name, this.Storages };
            }
        }

        /// <summary>
        /// Writes the name and the storages.
        /// </summary>
        /// <param name="node">The "Disk Space" node.</param>
        internal override void WriteRegistry(VWRegistryNode node)
        {
            WriteString(node, "Name", this.Name);
            WriteList(node, "Storages", this.Storages);
        }

        /// <summary>
        /// Reads the name and the storages.
        /// </summary>
        /// <param name="node">The "Disk Space" node.</param>
        internal override void ReadRegistry(VWRegistryNode node)
        {
            this.Name = ReadString(node, "Name");
            this.Storages = ReadList<Storage>(node, "Storages");
        }
    }
}
