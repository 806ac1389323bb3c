namespace UltraViewEVP.Vos
{
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using UltraViewEVP.Configuration.Registry;

    /// <summary>
    /// The configuration of a device: its settings, its cameras and the files they need.
    /// </summary>
    [XmlRoot("CaldaRoConfiguration")]
    public class VwConfiguration : ConfigurationItem
    {
        /// <summary>
        /// Name of the registry node that holds the configuration.
        /// </summary>
        private const string ServicesNode = "Surveillance Services";

        /// <summary>
        /// Initializes a new instance of the VwConfiguration class.
        /// </summary>
        public VwConfiguration()
        {
            this.VideoInputs = new List<VideoInput>();
            this.FileList = new List<ExternalFile>();
        }

        /// <summary>
        /// Gets or sets the version of the tool that wrote the configuration.
        /// </summary>
        public string ConfigurationToolVersion { get; set; }

        /// <summary>
        /// Gets or sets the version of the device's server.
        /// </summary>
        public string VosVersion { get; set; }

        /// <summary>
        /// Gets or sets the device settings.
        /// </summary>
        public Device Device { get; set; }

        /// <summary>
        /// Gets or sets the cameras.
        /// </summary>
        [XmlArray("VideoInputList")]
        [XmlArrayItem("VideoInput")]
        public List<VideoInput> VideoInputs { get; set; }

        /// <summary>
        /// Gets or sets the files that the cameras' video processors need.
        /// </summary>
        [XmlArrayItem("File")]
        public List<ExternalFile> FileList { get; set; }

        /// <summary>
        /// Gets the values that two equal configurations share.
        /// </summary>
        protected override object[] EqualityValues
        {
            get
            {
                return new object[] { this.ConfigurationToolVersion, this.VosVersion, this.Device, this.VideoInputs, this.FileList };
            }
        }

        /// <summary>
        /// Links each camera to this configuration and to its primary and alternate streams.
        /// </summary>
        public void RebuildHierarchy()
        {
            foreach (VideoInput videoInput in this.VideoInputs)
            {
                videoInput.Parent = this;
                videoInput.RebuildHierarchy();
            }
        }

        /// <summary>
        /// Writes the configuration under the "Surveillance Services" node of a registry node.
        /// </summary>
        /// <param name="root">The registry node, HKEY_LOCAL_MACHINE\SOFTWARE\CaldaRo.</param>
        public void SerializeRegistry(VWRegistryNode root)
        {
            this.WriteRegistry(root.AddSubNode(ServicesNode));
        }

        /// <summary>
        /// Reads the configuration from the "Surveillance Services" node of a registry node, then
        /// rebuilds the hierarchy.
        /// </summary>
        /// <param name="root">The registry node, HKEY_LOCAL_MACHINE\SOFTWARE\CaldaRo.</param>
        public void DeserializeRegistry(VWRegistryNode root)
        {
            this.ReadRegistry(root.SubNodes[ServicesNode]);
            this.RebuildHierarchy();
        }

        /// <summary>
        /// Writes the configuration's values into its node.
        /// </summary>
        /// <param name="node">The "Surveillance Services" node.</param>
        internal override void WriteRegistry(VWRegistryNode node)
        {
            WriteString(node, "ConfigurationToolVersion", this.ConfigurationToolVersion);
            WriteString(node, "VosVersion", this.VosVersion);
            this.Device.WriteRegistry(node);
            WriteList(node, "Video Inputs", this.VideoInputs);
            WriteList(node, "File List", this.FileList);
        }

        /// <summary>
        /// Reads the configuration's values from its node.
        /// </summary>
        /// <param name="node">The "Surveillance Services" node.</param>
        internal override void ReadRegistry(VWRegistryNode node)
        {
            this.ConfigurationToolVersion = ReadString(node, "ConfigurationToolVersion");
            this.VosVersion = ReadString(node, "VosVersion");
            this.Device = new Device();
            this.Device.ReadRegistry(node);
            this.VideoInputs = ReadList<VideoInput>(node, "Video Inputs");
            this.FileList = ReadList<ExternalFile>(node, "File List");
        }
    }
}
