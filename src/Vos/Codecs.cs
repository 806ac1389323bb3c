namespace UltraViewEVP.Vos
{
    /// <summary>
    /// Video codecs of a stream.
    /// </summary>
    public enum Codecs
    {
        /// <summary>MPEG-4.</summary>
        MPEG4,

        /// <summary>Motion JPEG.</summary>
        MJPEG
    }
}
