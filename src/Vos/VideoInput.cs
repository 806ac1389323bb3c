namespace UltraViewEVP.Vos
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using UltraViewEVP.Configuration;
    using UltraViewEVP.Configuration.Registry;

    /// <summary>
    /// A camera: its data, its streams (the first is the primary stream, the second the
    /// alternate one), its recording and its PTZ controller; ordered by camera name.
    /// </summary>
    public class VideoInput : ConfigurationItem, IComparable<VideoInput>
    {
        /// <summary>
        /// Manufacturer of each supported camera type.
        /// </summary>
        private static readonly Dictionary<string, Manufacturers> supportedManufacturers = new Dictionary<string, Manufacturers>
        {
            { "Outlook Solutions Encoder", Manufacturers.OutlookSolutions },
            { "Spectrocera Encoder", Manufacturers.Spectrocera },
            { "Spectrocera VGA Camera", Manufacturers.SpectroceraVGA },
            { "Spectrocera Red Two", Manufacturers.SpectroceraRedTwo },
            { "Axis Network Camera", Manufacturers.Axis },
            { "GE IP Camera (CamPlus)", Manufacturers.Spectrocera },
            { "GE IP Camera (CamPlus 2)", Manufacturers.Spectrocera }
        };

        /// <summary>
        /// Initializes a new instance of the VideoInput class.
        /// </summary>
        public VideoInput()
        {
            this.Data = new VideoInputData();
            this.Streams = new List<StreamSource>();
        }

        /// <summary>
        /// Initializes a new instance of the VideoInput class for a camera type.
        /// </summary>
        /// <param name="manufacturer">The camera's manufacturer.</param>
        /// <param name="cameraType">The camera type's name.</param>
        public VideoInput(Manufacturers manufacturer, string cameraType)
            : this()
        {
            this.Data.Manufacturer = manufacturer;
            this.Data.CameraType = cameraType;
        }

        /// <summary>
        /// Gets the manufacturer of each supported camera type, by the type's name.
        /// </summary>
        public static Dictionary<string, Manufacturers> SupportedManufacturers
        {
            get
            {
                return supportedManufacturers;
            }
        }

        /// <summary>
        /// Gets or sets the camera's data.
        /// </summary>
        public VideoInputData Data { get; set; }

        /// <summary>
        /// Gets or sets the streams.
        /// </summary>
        [XmlArray("StreamList")]
        [XmlArrayItem("Stream")]
        public List<StreamSource> Streams { get; set; }

        /// <summary>
        /// Gets or sets the storages the camera records to, or null when it does not record.
        /// </summary>
        public Recording Recording { get; set; }

        /// <summary>
        /// Gets or sets the PTZ controller, or null when there is none.
        /// </summary>
        public PtzControl PtzController { get; set; }

        /// <summary>
        /// Gets the first stream, set by RebuildHierarchy.
        /// </summary>
        [XmlIgnore]
        public StreamSource PrimaryStream { get; private set; }

        /// <summary>
        /// Gets the second stream, or null; set by RebuildHierarchy.
        /// </summary>
        [XmlIgnore]
        public StreamSource AlternateStream { get; private set; }

        /// <summary>
        /// Gets or sets the configuration that holds the camera.
        /// </summary>
        [XmlIgnore]
        public object Parent { get; set; }

        /// <summary>
        /// Gets the values that two equal cameras share.
        /// </summary>
        protected override object[] EqualityValues
        {
            get
            {
                return new object[] { this.Data, this.Streams, this.Recording, this.PtzController };
            }
        }

        /// <summary>
        /// Gets the manufacturer that a manufacturer's name, the text of a camera's Data/Manufacturer, names.
        /// </summary>
        /// <param name="manufacturer">The manufacturer's name, such as Axis or Spectrocera.</param>
        /// <returns>The manufacturer.</returns>
        public static Manufacturers GetManufacturerId(string manufacturer)
        {
            return Enum.Parse<Manufacturers>(manufacturer.Trim());
        }

        /// <summary>
        /// Sets the primary and alternate streams from the streams.
        /// </summary>
        public void RebuildHierarchy()
        {
            this.PrimaryStream = this.Streams.Count > 0 ? this.Streams[0] : null;
            this.AlternateStream = this.Streams.Count > 1 ? this.Streams[1] : null;
        }

        /// <summary>
        /// Compares the names of two cameras.
        /// </summary>
        /// <param name="other">The other camera.</param>
        /// <returns>The order of the names.</returns>
        public int CompareTo(VideoInput other)
        {
            return string.CompareOrdinal(this.Data.Name, other.Data.Name);
        }

        /// <summary>
        /// Writes the camera. Each stream's frame rate goes in as the camera's nominal rate, a
        /// numerator and a denominator, with the denominator multiplied by the frame skip.
        /// </summary>
        /// <param name="node">The camera's node.</param>
        internal override void WriteRegistry(VWRegistryNode node)
        {
            this.Data.WriteRegistry(node);
            WriteList(node, "Streams", this.Streams);
            int numerator = Common.GetFpsNumerator(this.Data.CameraType, this.Data.VideoFormat);
            int denominator = Common.GetFpsDenominator(this.Data.CameraType, this.Data.VideoFormat);
            for (int i = 0; i < this.Streams.Count; i++)
            {
                int skip = Math.Max(1, (int)Math.Round((double)numerator / denominator / this.Streams[i].FrameRate));
                VWRegistryNode streamNode = node.SubNodes["Streams"].SubNodes.GetAt(i).Value;
                streamNode.AddSubKey("FpsNumerator", numerator);
                streamNode.AddSubKey("FpsDenominator", denominator * skip);
            }

            WriteItem(node, "Recording", this.Recording);
            WriteItem(node, "PTZ", this.PtzController);
        }

        /// <summary>
        /// Reads the camera; each stream's frame rate comes back through its frame skip.
        /// </summary>
        /// <param name="node">The camera's node.</param>
        internal override void ReadRegistry(VWRegistryNode node)
        {
            this.Data.ReadRegistry(node);
            this.Streams = ReadList<StreamSource>(node, "Streams");
            for (int i = 0; i < this.Streams.Count; i++)
            {
                VWRegistryNode streamNode = node.SubNodes["Streams"].SubNodes.GetAt(i).Value;
                this.Streams[i].FrameRate = Common.GetFpsFromSkip(ReadInt(streamNode, "FpsNumerator"), ReadInt(streamNode, "FpsDenominator"), this.Data.LowLatency, this.Data.Manufacturer, this.Data.CameraType, this.Data.VideoFormat);
            }

            this.Recording = ReadItem<Recording>(node, "Recording");
            this.PtzController = ReadItem<PtzControl>(node, "PTZ");
        }
    }
}
