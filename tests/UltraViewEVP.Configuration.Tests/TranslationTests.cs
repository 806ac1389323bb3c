namespace UltraViewEVP.Configuration.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml.Serialization;
    using UltraViewEVP.Configuration.Registry;
    using UltraViewEVP.Vos;
    using Xunit;

    /// <summary>
    /// Xml2Reg and Reg2Xml on the sample configuration.
    /// </summary>
    public class TranslationTests
    {
        /// <summary>
        /// Xml2Reg writes the device's nodes, the MTU from the XML, the logs of an ORCHID and the
        /// types of the files; another model gets no logs.
        /// </summary>
        [Fact]
        public void Xml2RegBuildsTheDeviceRegistry()
        {
            Xml2Reg translator = new Xml2Reg(Sample.Load());
            VWRegistryNode root = translator.GetConfiguration().Root;
            VWRegistryNode services = root.SubNodes["Surveillance Services"];

            Assert.Equal("1400", services.SubNodes["RTSP Manager"].SubKeys["RtpMtu"].KeyValueStr);
            Assert.Equal("554", services.SubNodes["RTSP Manager"].SubKeys["TcpPort"].KeyValueStr);
            Assert.Equal("1", services.SubNodes["Storage Access Manager"].SubKeys["UdpIpFragmentation"].KeyValueStr);
            Assert.Equal(2, services.SubNodes["Video Inputs"].SubNodes.Count);
            Assert.Equal("Front Office", root.FindSubNode(@"HKEY_LOCAL_MACHINE\SOFTWARE\CaldaRo\Log\LOGS").SubKeys["HostId"].KeyValueStr);
            Assert.Equal(
                new[] { "motion.cfg:ProcessingConfiguration", "motion.plugin:ProcessingPlugIn" },
                translator.FileList.Select(file => file.Key.Filename + ":" + file.Value).ToArray());

            string other = Sample.Load(document => Sample.Set(document, "//General/Model", "OTHER"));
            Assert.False(new Xml2Reg(other).GetConfiguration().Root.SubNodes.ContainsKey("Log"));
        }

        /// <summary>
        /// Reg2Xml on Xml2Reg's registry gives back the same configuration, frame rates included.
        /// </summary>
        [Fact]
        public void Reg2XmlGivesBackTheConfiguration()
        {
            string xml = Sample.Load();
            string registry = new Xml2Reg(xml).GetConfiguration().Root.ToString();

            XmlSerializer serializer = new XmlSerializer(typeof(VwConfiguration));
            VwConfiguration expected = (VwConfiguration)serializer.Deserialize(new StringReader(xml));
            expected.ConfigurationToolVersion = typeof(Xml2Reg).Assembly.GetName().Version.ToString();
            VwConfiguration actual = (VwConfiguration)serializer.Deserialize(new StringReader(new Reg2Xml(registry).GetConfiguration().OuterXml));

            Assert.Equal(expected, actual);
            Assert.Equal(15, actual.VideoInputs[0].Streams[0].FrameRate);
            Assert.Equal(7.5, actual.VideoInputs[0].Streams[1].FrameRate);
            Assert.Equal(12.5, actual.VideoInputs[1].Streams[0].FrameRate);
            Assert.Throws<Exception>(() => new Reg2Xml("[HKEY_LOCAL_MACHINE\\SOFTWARE\\CaldaRo]").GetConfiguration());
        }

        /// <summary>
        /// A frame skip that a table holds gives the table's rate; one that it lacks, or a
        /// manufacturer without a table, keeps the rounded ratio.
        /// </summary>
        [Fact]
        public void FrameRatesComeFromTheTablesOrTheRatio()
        {
            Assert.Equal(7.5, Common.GetFpsFromSkip(30000, 4004, true, Manufacturers.Spectrocera, "Spectrocera Encoder", "NTSC_M"));
            Assert.Equal(2, Common.GetFpsFromSkip(30000, 15015, true, Manufacturers.Spectrocera, "Spectrocera Encoder", "NTSC_M"));
            Assert.Equal(1.88, Common.GetFpsFromSkip(30000, 16016, false, Manufacturers.Spectrocera, "Spectrocera Encoder", "NTSC_M"));
            Assert.Equal(8.33, Common.GetFpsFromSkip(25, 3, false, Manufacturers.Axis, "Axis Network Camera", "PAL_B"));
            Assert.Equal(7.5, Common.GetFpsFromSkip(30, 4, false, Manufacturers.SpectroceraVGA, "Spectrocera VGA Camera", "VGA"));
        }
    }
}
