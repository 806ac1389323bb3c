namespace UltraViewEVP.Vos
{
    /// <summary>
    /// What a file pushed to the device is for; sent as its number.
    /// </summary>
    public enum RequiredFileType
    {
        /// <summary>A video processor's configuration file.</summary>
        ProcessingConfiguration,

        /// <summary>A video processor's plug-in.</summary>
        ProcessingPlugIn
    }
}
