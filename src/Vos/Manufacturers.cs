namespace UltraViewEVP.Vos
{
    /// <summary>
    /// Camera manufacturers; each picks the frame rate table of its cameras.
    /// </summary>
    public enum Manufacturers
    {
        /// <summary>Outlook Solutions encoders.</summary>
        OutlookSolutions,

        /// <summary>Spectrocera encoders and cameras.</summary>
        Spectrocera,

        /// <summary>Axis cameras.</summary>
        Axis,

        /// <summary>Spectrocera VGA cameras.</summary>
        SpectroceraVGA,

        /// <summary>Spectrocera Red Two cameras.</summary>
        SpectroceraRedTwo
    }
}
