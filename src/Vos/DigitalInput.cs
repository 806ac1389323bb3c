namespace UltraViewEVP.Vos
{
    /// <summary>
    /// A digital input of the device.
    /// </summary>
    public class DigitalInput : DigitalPoint
    {
    }
}
