namespace UltraViewEVP.Configuration
{
    using System.IO;
    using System.Text;

    /// <summary>
    /// Writes characters to a string and a user defined character encoder.
    /// </summary>
    public class ExtendedStreamWriter : StringWriter
    {
        /// <summary>
        /// Contains the encoder.
        /// </summary>
        private Encoding encoding;

        /// <summary>
        /// Initializes a new instance of the ExtendedStreamWriter class.
        /// </summary>
        /// <param name="encoding">Encoding.</param>
        public ExtendedStreamWriter(Encoding encoding)
        {
            // Stored as given; no default is chosen when encoding is null.
            this.encoding = encoding;
        }

        /// <summary>
        /// Gets the encoder.
        /// </summary>
        public override Encoding Encoding
        {
            get 
            {
                // Only the reported encoding changes; the text is still held in memory as a .NET
                // string.
                return this.encoding;
            }
        }
    }
}
