namespace UltraViewEVP.Vos
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using UltraViewEVP.Configuration.Registry;

    /// <summary>
    /// A video stream of a camera.
    /// </summary>
    public class StreamSource : ConfigurationItem
    {
        /// <summary>
        /// Initializes a new instance of the StreamSource class.
        /// </summary>
        public StreamSource()
        {
            this.Resolution = new Resolution();
            this.VideoProcessors = new List<VideoProcessor>();
            this.SlaveStreams = new List<SlaveStream>();
        }

        /// <summary>
        /// Gets or sets the codec.
        /// </summary>
        public Codecs Codec { get; set; }

        /// <summary>
        /// Gets or sets the picture size.
        /// </summary>
        public Resolution Resolution { get; set; }

        /// <summary>
        /// Gets or sets the frame rate, in frames per second.
        /// </summary>
        public double FrameRate { get; set; }

        /// <summary>
        /// Gets or sets the bandwidth, in kilobits per second.
        /// </summary>
        public int Bandwidth { get; set; }

        /// <summary>
        /// Gets or sets the video processors working on the stream.
        /// </summary>
        [XmlArray("VideoProcessorList")]
        [XmlArrayItem("VideoProcessor")]
        public List<VideoProcessor> VideoProcessors { get; set; }

        /// <summary>
        /// Gets or sets the copies of the stream sent to other destinations.
        /// </summary>
        [XmlArray("SlaveStreamList")]
        [XmlArrayItem("SlaveStream")]
        public List<SlaveStream> SlaveStreams { get; set; }

        /// <summary>
        /// Gets the values that two equal streams share.
        /// </summary>
        protected override object[] EqualityValues
        {
            get
            {
                return new object[] { this.Codec, this.Resolution, this.FrameRate, this.Bandwidth, this.VideoProcessors, this.SlaveStreams };
            }
        }

        /// <summary>
        /// Gets the seconds of recording that a storage space holds at the stream's bandwidth.
        /// </summary>
        /// <param name="storageSpace">Storage space, in megabytes.</param>
        /// <returns>Time length, in seconds.</returns>
        public int GetTimeLength(int storageSpace)
        {
            return (int)((long)storageSpace * 8 * 1024 / this.Bandwidth);
        }

        /// <summary>
        /// Writes the stream; its frame rate is written by its camera.
        /// </summary>
        /// <param name="node">The stream's node.</param>
        internal override void WriteRegistry(VWRegistryNode node)
        {
            node.AddSubKey("Codec", this.Codec.ToString());
            this.Resolution.WriteRegistry(node);
            node.AddSubKey("Bandwidth", this.Bandwidth);
            WriteList(node, "Video Processors", this.VideoProcessors);
            WriteList(node, "Slave Streams", this.SlaveStreams);
        }

        /// <summary>
        /// Reads the stream; its frame rate is read by its camera.
        /// </summary>
        /// <param name="node">The stream's node.</param>
        internal override void ReadRegistry(VWRegistryNode node)
        {
            this.Codec = Enum.Parse<Codecs>(ReadString(node, "Codec"));
            this.Resolution.ReadRegistry(node);
            this.Bandwidth = ReadInt(node, "Bandwidth");
            this.VideoProcessors = ReadList<VideoProcessor>(node, "Video Processors");
            this.SlaveStreams = ReadList<SlaveStream>(node, "Slave Streams");
        }
    }
}
