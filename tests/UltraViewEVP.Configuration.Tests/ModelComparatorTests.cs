namespace UltraViewEVP.Configuration.Tests
{
    using System;
    using System.Xml;
    using UltraViewEVP.Configuration.Registry;
    using Xunit;

    /// <summary>
    /// The restarts that ModelComparator lists between two configurations.
    /// </summary>
    public class ModelComparatorTests
    {
        /// <summary>
        /// XPath of the sample's first camera.
        /// </summary>
        private const string Lobby = "//VideoInput[Data/Name='Lobby']";

        /// <summary>
        /// Equal configurations restart nothing, through either constructor; a changed device
        /// name restarts everything once.
        /// </summary>
        [Fact]
        public void DeviceChangesRestartEverything()
        {
            string registry = new Xml2Reg(Sample.Load()).GetConfiguration().Root.ToString();
            Assert.Empty(new ModelComparator(registry, new VWRegistry(registry)).CompareModels());
            Assert.Empty(Compare(Sample.Load(), Sample.Load()));
            Assert.Equal(
                new[] { string.Empty, string.Empty, "MODIFY" },
                Compare(Sample.Load(document => Sample.Set(document, "//General/Name", "Back Office")), Sample.Load()));
        }

        /// <summary>
        /// Digital inputs are matched by name: changed, removed and added ones.
        /// </summary>
        [Fact]
        public void DigitalInputsAreMatchedByName()
        {
            string changed = Sample.Load(document =>
            {
                Sample.Set(document, "//DigitalInput[Name='Door']/NormallyOpen", "false");
                Sample.Set(document, "//DigitalInput[Name='Window']/Name", "Gate");
            });

            Assert.Equal(
                new[] { "DIM", "Door", "MODIFY", "DIM", "Window", "DELETE", "DIM", "Gate", "NEW" },
                Compare(changed, Sample.Load()));
        }

        /// <summary>
        /// A new camera with PTZ creates its streams, storages and PTZ camera and modifies its
        /// serial port; compared through the registry constructor.
        /// </summary>
        [Fact]
        public void NewCameraWithPtz()
        {
            string registry = new Xml2Reg(Sample.Load()).GetConfiguration().Root.ToString();
            VWRegistry old = new Xml2Reg(Sample.Load(document => Sample.Remove(document, Lobby))).GetConfiguration();

            Assert.Equal(
                new[]
                {
                    "AM", "Lobby", "NEW", "VPM", "Lobby motion", "NEW", "AM", "Lobby-SLAVE-1", "NEW",
                    "AM", "Lobby-ALT", "NEW", "AM", "Lobby-ALT-SLAVE-1", "NEW", "SM", "S1", "NEW",
                    "CPM", "Front Office_1", "MODIFY", "CM", "PTZCAMERA-1", "NEW"
                },
                new ModelComparator(registry, old).CompareModels());
        }

        /// <summary>
        /// A changed camera: a new PTZ index deletes the old PTZ camera ahead of the camera's own
        /// change, and a removed slave stream is deleted.
        /// </summary>
        [Fact]
        public void ChangedCamera()
        {
            string changed = Sample.Load(document =>
            {
                Sample.Set(document, Lobby + "/PtzController/Index", "2");
                Sample.Remove(document, Lobby + "/StreamList/Stream[1]/SlaveStreamList/SlaveStream");
            });

            Assert.Equal(
                new[]
                {
                    "CM", "PTZCAMERA-1", "DELETE", "AM", "Lobby", "MODIFY", "VPM", "Lobby motion", "MODIFY",
                    "AM", "Lobby-SLAVE-1", "DELETE", "CM", "PTZCAMERA-2", "NEW"
                },
                Compare(changed, Sample.Load()));
        }

        /// <summary>
        /// A camera away from localhost gets no AM triples, and its old PTZ camera's deletion
        /// still comes first: on a new PTZ index, and when the camera is deleted.
        /// </summary>
        [Fact]
        public void RemoteCameraPtzDeletionComesFirst()
        {
            string remote = Sample.Load(document => Sample.Set(document, Lobby + "/Data/Address", "10.0.0.5"));
            string changed = Sample.Load(document =>
            {
                Sample.Set(document, Lobby + "/Data/Address", "10.0.0.5");
                Sample.Set(document, Lobby + "/PtzController/Index", "2");
            });

            Assert.Equal(
                new[] { "CM", "PTZCAMERA-1", "DELETE", "VPM", "Lobby motion", "MODIFY", "CM", "PTZCAMERA-2", "NEW" },
                Compare(changed, remote));
            Assert.Equal(
                new[] { "CM", "PTZCAMERA-1", "DELETE", "VPM", "Lobby motion", "DELETE", "SM", "S1", "DELETE" },
                Compare(Sample.Load(document => Sample.Remove(document, Lobby)), remote));
        }

        /// <summary>
        /// A serial port's change modifies it and the PTZ camera on it.
        /// </summary>
        [Fact]
        public void SerialPortChangeModifiesItsPtzCamera()
        {
            string changed = Sample.Load(document => Sample.Set(document, "//SerialPort[Index='1']/BaudRate", "19200"));

            Assert.Equal(
                new[] { "CPM", "Front Office_1", "MODIFY", "CM", "PTZCAMERA-1", "MODIFY" },
                Compare(changed, Sample.Load()));
        }

        /// <summary>
        /// Compares two configurations through the XML constructor.
        /// </summary>
        /// <param name="newXml">The new configuration.</param>
        /// <param name="oldXml">The old configuration.</param>
        /// <returns>The restarts.</returns>
        private static string[] Compare(string newXml, string oldXml)
        {
            return new ModelComparator(newXml, oldXml).CompareModels().ToArray();
        }
    }
}
