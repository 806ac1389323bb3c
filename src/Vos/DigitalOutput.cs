namespace UltraViewEVP.Vos
{
    /// <summary>
    /// A digital output of the device.
    /// </summary>
    public class DigitalOutput : DigitalPoint
    {
    }
}
