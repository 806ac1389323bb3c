namespace UltraViewEVP.Vos
{
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using UltraViewEVP.Configuration.Registry;

    /// <summary>
    /// The storages a camera records to.
    /// </summary>
    public class Recording : ConfigurationItem
    {
        /// <summary>
        /// Initializes a new instance of the Recording class.
        /// </summary>
        public Recording()
        {
            this.ReferencedStorages = new List<Storage>();
        }

        /// <summary>
        /// Gets or sets the storages, each with the camera's share of it.
        /// </summary>
        [XmlArray("ReferencedStorageList")]
        [XmlArrayItem("Storage")]
        public List<Storage> ReferencedStorages { get; set; }

        /// <summary>
        /// Gets the values that two equal recordings share.
        /// </summary>
        protected override object[] EqualityValues
        {
            get
            {
                return new object[] { this.ReferencedStorages };
            }
        }

        /// <summary>
        /// Writes the storages.
        /// </summary>
        /// <param name="node">The "Recording" node.</param>
        internal override void WriteRegistry(VWRegistryNode node)
        {
            WriteList(node, "Referenced Storages", this.ReferencedStorages);
        }

        /// <summary>
        /// Reads the storages.
        /// </summary>
        /// <param name="node">The "Recording" node.</param>
        internal override void ReadRegistry(VWRegistryNode node)
        {
            this.ReferencedStorages = ReadList<Storage>(node, "Referenced Storages");
        }
    }
}
