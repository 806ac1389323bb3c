namespace UltraViewEVP.Vos
{
    using System;
    using UltraViewEVP.Configuration.Registry;

    /// <summary>
    /// Name, address and type of a camera.
    /// </summary>
    public class VideoInputData : ConfigurationItem
    {
        /// <summary>
        /// Gets or sets the camera name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the camera's address; "localhost" for a camera the device encodes itself.
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// Gets or sets the manufacturer.
        /// </summary>
        public Manufacturers Manufacturer { get; set; }

        /// <summary>
        /// Gets or sets the camera type's name, one of VideoInput.SupportedManufacturers.
        /// </summary>
        public string CameraType { get; set; }

        /// <summary>
        /// Gets or sets the video format: NTSC_M, PAL_B or VGA.
        /// </summary>
        public string VideoFormat { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the camera streams with low latency.
        /// </summary>
        public bool LowLatency { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the video processors detect activity.
        /// </summary>
        public bool ActivityDetectionEnabled { get; set; }

        /// <summary>
        /// Gets the values that two equal data share.
        /// </summary>
        protected override object[] EqualityValues
        {
            get
            {
                return new object[] { this.Name, this.Address, this.Manufacturer, this.CameraType, this.VideoFormat, this.LowLatency, this.ActivityDetectionEnabled };
            }
        }

        /// <summary>
        /// Writes the data into the camera's node.
        /// </summary>
        /// <param name="node">The camera's node.</param>
        internal override void WriteRegistry(VWRegistryNode node)
        {
            WriteString(node, "Name", this.Name);
            WriteString(node, "Address", this.Address);
            node.AddSubKey("Manufacturer", this.Manufacturer.ToString());
            WriteString(node, "CameraType", this.CameraType);
            WriteString(node, "VideoFormat", this.VideoFormat);
            node.AddSubKey("LowLatency", this.LowLatency ? 1 : 0);
            node.AddSubKey("ActivityDetectionEnabled", this.ActivityDetectionEnabled ? 1 : 0);
        }

        /// <summary>
        /// Reads the data from the camera's node.
        /// </summary>
        /// <param name="node">The camera's node.</param>
        internal override void ReadRegistry(VWRegistryNode node)
        {
            this.Name = ReadString(node, "Name");
            this.Address = ReadString(node, "Address");
            this.Manufacturer = Enum.Parse<Manufacturers>(ReadString(node, "Manufacturer"));
            this.CameraType = ReadString(node, "CameraType");
            this.VideoFormat = ReadString(node, "VideoFormat");
            this.LowLatency = ReadInt(node, "LowLatency") != 0;
            this.ActivityDetectionEnabled = ReadInt(node, "ActivityDetectionEnabled") != 0;
        }
    }
}
