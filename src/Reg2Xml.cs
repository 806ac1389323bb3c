namespace UltraViewEVP.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;
    using UltraViewEVP.Configuration.Registry;
    using UltraViewEVP.Vos;

    /// <summary>
    /// Convert registry to xml.
    /// </summary>
    public class Reg2Xml
    {
        /// <summary>
        /// Registry root key.
        /// </summary>
        private const string RegistryRoot = @"HKEY_LOCAL_MACHINE\SOFTWARE\CaldaRo\Surveillance Services";

        /// <summary>
        /// Virtual registry.
        /// </summary>
        private VWRegistry registry;

        /// <summary>
        /// Xml configuration.
        /// </summary>
        private XmlDocument xmlConfiguration;

        /// <summary>
        /// Virtual surveillance configuration.
        /// </summary>
        private VwConfiguration configuration;

        /// <summary>
        /// Initializes a new instance of the Reg2Xml class. 
        /// </summary>
        /// <param name="data">Data source.</param>
        public Reg2Xml(string data)
        {
            // The registry is loaded from the given data here, so an unreadable source fails in
            // the constructor and not in GetConfiguration.
            this.registry = new VWRegistry(data);
        }

        /// <summary>
        /// Build a configuration.
        /// </summary>
        /// <returns>Xml configuration.</returns>
        public XmlDocument GetConfiguration()
        {
            // Each call rebuilds the document from the registry, so the returned XmlDocument is a
            // new instance every time.
            this.BuildXmlConfiguration();
            return this.xmlConfiguration;
        }

        /// <summary>
        /// Build a configuration.
        /// </summary>
        private void BuildXmlConfiguration()
        {
            try
            {
                // The result of this lookup is discarded; deserialization below always starts from
                // the registry root.
                this.registry.Root.FindSubNode(RegistryRoot);
                XmlSerializer serializer = new XmlSerializer(typeof(VwConfiguration));

                this.configuration = new VwConfiguration();
                this.configuration.DeserializeRegistry(this.registry.Root);

                // A plain StringWriter reports UTF-16, which XmlSerializer would write into the
                // XML declaration; this writer reports UTF-8 instead.
                ExtendedStreamWriter textWriter = new ExtendedStreamWriter(Encoding.UTF8);
                serializer.Serialize(textWriter, this.configuration);

                this.xmlConfiguration = new XmlDocument();
                // The serialized text is reparsed so callers get an editable DOM rather than a
                // string.
                this.xmlConfiguration.LoadXml(textWriter.ToString());
                textWriter.Close();

                this.xmlConfiguration.SelectSingleNode("CaldaRoConfiguration");
            }
            catch (Exception ex)
            {
                // Any failure, including one from deserialization or parsing, is wrapped with the
                // same message and the original kept as inner exception.
                throw new Exception("[Reg2Xml] Building XML configuration", ex);
            }
        }
    }

    /// <summary>
    /// General tools.
    /// </summary>
    internal class Common
    {
        /// <summary>
        /// Locker used only to control incrementation results.
        /// </summary>
        private static readonly object locker = new object();

        /// <summary>
        /// Id repository.
        /// </summary>
        private static Dictionary<string, int> idrepository = new Dictionary<string, int>();

        /// <summary>
        /// Gets a unique id.
        /// </summary>
        /// <param name="idType">Id type.</param>
        /// <returns>Unique id.</returns>
        private static int GetNextId(string idType)
        {
            int result;

            // Loking Process: prevent to increment the id before the previous one is inserted in the Dictionary.
            lock (locker)
            {
                // Each idType has its own counter starting at 1, so the first id for a new type is
                // 1 and later ones rise by one.
                if (idrepository.ContainsKey(idType))
                {
                    idrepository[idType] = idrepository[idType] + 1;
                }
                else
                {
                    idrepository.Add(idType, 1);
                }

                // The value is read inside the lock so two callers never get the same id for one
                // type.
                result = idrepository[idType];
            }
            return result;
        }

        /// <summary>
        /// Retrieve the FPS.
        /// </summary>
        /// <param name="fpsNumerator">Numerator of the denominator than give the FPS.</param>
        /// <param name="fpsDenominator">Denominator of the fraction than give the FPS.</param>
        /// <param name="isLowLatency">True for SVC to be use to spectromera, otherwise we consider it's axis or live520.</param>
        /// <param name="manufacturer">Manufacturer that shows if we are dealing with SVC or AXIS and applies the good vmr16 or vmr8.</param>
        /// <param name="ipcamtype">Name of the ipcam selected in the wizard.</param>
        /// <param name="videoFormat">Video format of the camera selected, frame rate might be different for a VGA camera.</param>
        /// <returns>Refined FPS.</returns>
        internal static double GetFpsFromSkip(int fpsNumerator, int fpsDenominator, bool isLowLatency, Manufacturers manufacturer, string ipcamtype, string videoFormat)
        {
            // A zero fpsDenominator yields infinity or NaN here rather than an exception, since
            // the division is in double.
            double result = (double)fpsNumerator / fpsDenominator;
            // Rounds to the nearest half frame per second; the small offset pushes exact quarter
            // values upward, e.g. 30000/1001 = 29.97 gives 30, and 12.25 gives 12.5.
            result = Math.Round((result + 0.0001) * 2) / 2;

            int numerator = GetFpsNumerator(ipcamtype, videoFormat);
            int denominator = GetFpsDenominator(ipcamtype, videoFormat);

            // Nominal camera rate as a whole number, e.g. 30000/1001 rounds to 30 and 25/1 stays
            // 25.
            int refinedFpsNumerator = (int)Math.Round((float)numerator / denominator);
            // Integer division, so with denominator 1001 and fpsDenominator 3003 the skip is 2;
            // with denominator 1 the skip is fpsDenominator - 1.
            int skip = (fpsDenominator - denominator) / denominator;

            double fps;
            switch (manufacturer)
            {
                case Manufacturers.OutlookSolutions:
                case Manufacturers.Spectrocera:
                    if (isLowLatency)
                    {
                        fps = CameraSettings.RetrieveFrameRate("SVC8", skip, refinedFpsNumerator);
                    }
                    else
                    {
                        fps = CameraSettings.RetrieveFrameRate("SVC16", skip, refinedFpsNumerator);
                    }

                    // A non-positive lookup result means no table entry matched, so the rounded
                    // ratio from above is kept.
                    if (fps > 0)
                    {
                        result = fps;
                    }

                    break;
                case Manufacturers.Axis:
                    fps = CameraSettings.RetrieveFrameRate("AXIS", skip, refinedFpsNumerator);
                    if (fps > 0)
                    {
                        result = fps;
                    }

                    break;
                // Other manufacturers keep the rounded ratio unchanged.
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// Obtain the numerator of the na radio based of the camera selected.
        /// </summary>
        /// <param name="ipcamtype">Name in file ipcamtype.</param>
        /// <param name="format">Video format.</param>
        /// <returns>Return the numerator of the frame rate.</returns>
        internal static int GetFpsNumerator(string ipcamtype, string format)
        {
            int result = -1;
            ipcamtype = ipcamtype.Trim();
            format = format.Trim();
            // VGA models take precedence over the video format, so they give 30 even when the
            // format is NTSC_M; the dictionary lookup throws if ipcamtype is not a supported
            // model.
            if (format.CompareTo("VGA") == 0 || ipcamtype.Contains("VGA") || ipcamtype.CompareTo("GE IP Camera (CamPlus 2)") == 0 || VideoInput.SupportedManufacturers[ipcamtype] == Manufacturers.SpectroceraVGA)
            {
                result = 30;
            }
            else if (format.CompareTo("NTSC_M") == 0)
            {
                if (VideoInput.SupportedManufacturers[ipcamtype] == Manufacturers.SpectroceraRedTwo || ipcamtype.CompareTo("GE IP Camera (CamPlus)") == 0)
                {
                    result = 30;
                }
                else
                {
                    // With the 1001 denominator this gives the NTSC rate of about 29.97 fps.
                    result = 30000;
                }
                    
            }
            else
            {
                // Any format other than VGA or NTSC_M is treated as 25 fps.
                result = 25;
            }

            return result;
        }

        /// <summary>
        /// Obtain the denominator of the na radio based of the camera selected.
        /// </summary>
        /// <param name="ipcamtype">Name in file ipcamtype.</param>
        /// <param name="format">Video format.</param>
        /// <returns>Return the denominator of the frame rate.</returns>
        internal static int GetFpsDenominator(string ipcamtype, string format)
        {
            int result = -1;
            ipcamtype = ipcamtype.Trim();
            format = format.Trim();
            // These conditions must stay aligned with GetFpsNumerator so each camera gets a
            // matching numerator and denominator pair.
            if (ipcamtype.Contains("VGA") 
                || ipcamtype.CompareTo("GE IP Camera (CamPlus 2)") == 0
                || VideoInput.SupportedManufacturers[ipcamtype] == Manufacturers.SpectroceraVGA
                || VideoInput.SupportedManufacturers[ipcamtype] == Manufacturers.SpectroceraRedTwo)
            {
                result = 1;
            }
            else if (format.CompareTo("NTSC_M") == 0)
            {
                if (VideoInput.SupportedManufacturers[ipcamtype] == Manufacturers.SpectroceraRedTwo 
                    || ipcamtype.CompareTo("GE IP Camera (CamPlus)") == 0)
                {
                    result = 1;
                }
                else
                {
                    result = 1001;
                }
            }
            else
            {
                result = 1;
            }

            return result;
        }
    }
}
