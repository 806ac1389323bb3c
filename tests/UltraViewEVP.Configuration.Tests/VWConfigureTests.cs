namespace UltraViewEVP.Configuration.Tests
{
    using System;
    using System.IO;
    using System.Threading;
    using System.Xml;
    using System.Xml.Serialization;
    using UltraViewEVP.Vos;
    using VosStandIn;
    using Xunit;

    /// <summary>
    /// VWConfigure's jobs against the VOS stand-in on 127.0.0.1, started from its factory registry.
    /// </summary>
    public class VWConfigureTests : IDisposable
    {
        /// <summary>
        /// The address the stand-in listens on.
        /// </summary>
        private const string Address = "127.0.0.1";

        /// <summary>
        /// Where the stand-in keeps pushed files.
        /// </summary>
        private string received = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        /// <summary>
        /// The running stand-in.
        /// </summary>
        private VosServer server;

        /// <summary>
        /// The configuration tool's side.
        /// </summary>
        private VWConfigure device = new VWConfigure();

        /// <summary>
        /// Starts the stand-in.
        /// </summary>
        public VWConfigureTests()
        {
            this.Start("1.0.0 Changelist 1");
        }

        /// <summary>
        /// Disconnects and stops the stand-in.
        /// </summary>
        public void Dispose()
        {
            this.device.Dispose();
            this.server.Stop();
            if (Directory.Exists(this.received))
            {
                Directory.Delete(this.received, true);
            }
        }

        /// <summary>
        /// Connect, a second Connect and Disconnect, directly and through the tunnel; a port
        /// where nothing listens.
        /// </summary>
        [Fact]
        public void ConnectsDirectlyAndThroughTheTunnel()
        {
            foreach (string address in new[] { Address, Address + "?tunnelport=4002" })
            {
                Assert.True(this.device.Connect(address));
                Assert.False(this.device.Connect(address));
                Assert.Equal(VWErrorCode.ALREADY_CONNECTED, this.device.GetLastError().Code);
                Assert.Equal("1.0.0 Changelist 1", this.device.GetVOSVersion());
                Assert.True(this.device.Disconnect());
                Assert.False(this.device.IsConnected);
            }

            Assert.False(this.device.Connect(Address + "?tunnelport=4999"));
            Assert.Equal(VWErrorCode.CONNECTION_ERROR, this.device.GetLastError().Code);
        }

        /// <summary>
        /// The factory configuration comes back with the adapter's address and the VOS version;
        /// the sample, named with a backslash before an n, is set, its files pushed, and read back
        /// as sent; a change of what was read back restarts only its manager.
        /// </summary>
        [Fact]
        public void SetsAndGetsTheConfiguration()
        {
            string hash;
            Assert.True(this.device.Connect(Address));
            VwConfiguration factory = Parse(this.device.GetConfiguration(out hash));
            Assert.Equal(Address, factory.Device.Network.Address);
            Assert.Equal("1.0.0.1", factory.VosVersion);
            Assert.Equal(32, hash.Length);

            string setHash;
            string sample = Sample.Load(document => Sample.Set(document, "//General/Name", @"Front\north"));
            Assert.True(this.device.SetConfiguration(sample, out setHash), this.device.GetLastError().Message);
            Assert.Equal(new[] { " All managers restarted." }, this.device.RestartedManagers);
            foreach (string file in new[] { "motion.cfg", "motion.plugin" })
            {
                string sent = Path.Combine(AppContext.BaseDirectory, "examples", "files", file);
                Assert.Equal(VWConfigure.GetMd5HashFromFile(sent), VWConfigure.GetMd5HashFromFile(this.WaitFor(file)));
            }

            string xml = this.device.GetConfiguration(out hash);
            Assert.Equal(setHash, hash);
            VwConfiguration expected = Parse(sample);
            expected.ConfigurationToolVersion = this.device.Version;
            expected.VosVersion = "1.0.0.1";
            Assert.Equal(expected, Parse(xml));

            XmlDocument changed = new XmlDocument();
            changed.LoadXml(xml);
            Sample.Set(changed, "//DigitalInput[Name='Door']/NormallyOpen", "false");
            Assert.True(this.device.SetConfiguration(changed.OuterXml, out hash), this.device.GetLastError().Message);
            Assert.Equal(new[] { " Restarted DIM manager Door with action MODIFY" }, this.device.RestartedManagers);
        }

        /// <summary>
        /// XML that is not well formed or fails the schema, and a VOS newer than the tool; a tool
        /// newer in its first field is not refused for a later one.
        /// </summary>
        [Fact]
        public void RefusedConfigurationsAreReported()
        {
            string hash;
            Assert.True(this.device.Connect(Address));
            Assert.False(this.device.SetConfiguration("<CaldaRoConfiguration>", out hash));
            Assert.Equal(VWErrorCode.CONFIGURATION_INVALID, this.device.GetLastError().Code);
            Assert.False(this.device.SetConfiguration(Sample.Load(document => Sample.Remove(document, "//General")), out hash));
            Assert.Equal(VWErrorCode.CONFIGURATION_INVALID, this.device.GetLastError().Code);

            this.device.Disconnect();
            this.server.Stop();
            this.Start("2.0.0 Changelist 1");
            Assert.True(this.device.Connect(Address));
            Assert.False(this.device.SetConfiguration(Sample.Load(), out hash));
            Assert.Equal(VWErrorCode.INCORRECT_VERSION, this.device.GetLastError().Code);
            Assert.Null(this.device.GetConfiguration(out hash));
            Assert.Equal(VWErrorCode.INCORRECT_VERSION, this.device.GetLastError().Code);

            this.device.Disconnect();
            this.server.Stop();
            this.Start("1.5.0 Changelist 1");
            using (VWConfigure newer = new NewerTool())
            {
                Assert.True(newer.Connect(Address));
                Assert.NotNull(newer.GetConfiguration(out hash));
            }
        }

        /// <summary>
        /// Stopping the VOS after a reconnect raises LinkDown once and ends the connection.
        /// </summary>
        [Fact]
        public void LinkDownIsRaised()
        {
            ManualResetEvent down = new ManualResetEvent(false);
            int raised = 0;
            this.device.LinkDown += delegate { Interlocked.Increment(ref raised); down.Set(); };
            Assert.True(this.device.Connect(Address));
            Assert.True(this.device.Disconnect());
            Assert.True(this.device.Connect(Address));

            this.server.Stop();

            Assert.True(down.WaitOne(5000));
            Thread.Sleep(500);
            Assert.Equal(1, raised);
            Assert.False(this.device.IsConnected);
        }

        /// <summary>
        /// The recording time of a storage, and the PTZ protocols the schema names.
        /// </summary>
        [Fact]
        public void TimeLengthAndPtzProtocols()
        {
            Assert.Equal(8192, this.device.GetTimeLength("Axis", 1000, 720, 576, 1000, "MPEG4"));
            Assert.Equal(new[] { "Pelco-D", "Pelco-P", "VISCA" }, VWConfigure.SupportedPtzProtocols);
        }

        /// <summary>
        /// The example sends a configuration, reads it back, and reports a file that is not XML.
        /// </summary>
        [Fact]
        public void ExampleSetsAndGets()
        {
            Directory.CreateDirectory(this.received);
            string sent = Path.Combine(this.received, "sent.xml");
            string read = Path.Combine(this.received, "read.xml");
            File.WriteAllText(sent, Sample.Load());
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                Assert.Equal(0, ConfigureDevice.Program.Main(new[] { "set", Address, sent }));
                Assert.Equal(0, ConfigureDevice.Program.Main(new[] { "get", Address, read }));
                Assert.Equal(1, ConfigureDevice.Program.Main(new[] { "set", Address, Path.Combine(AppContext.BaseDirectory, "examples", "files", "motion.cfg") }));
            }
            finally
            {
                Console.SetOut(console);
            }

            Assert.Matches("Restarted managers: All managers restarted.\nHash: [0-9a-f]{32}\nHash: [0-9a-f]{32}\nCONFIGURATION_INVALID: ", output.ToString());
            Assert.Equal(Parse(File.ReadAllText(read)).Device, Parse(File.ReadAllText(sent)).Device);
        }

        /// <summary>
        /// The tool at this assembly's version, 2.1.0.1.
        /// </summary>
        private class NewerTool : VWConfigure
        {
        }

        /// <summary>
        /// Reads a configuration's XML into the model.
        /// </summary>
        /// <param name="xml">The XML.</param>
        /// <returns>The configuration.</returns>
        private static VwConfiguration Parse(string xml)
        {
            return (VwConfiguration)new XmlSerializer(typeof(VwConfiguration)).Deserialize(new StringReader(xml));
        }

        /// <summary>
        /// Starts the stand-in from its factory registry.
        /// </summary>
        /// <param name="version">The version it reports.</param>
        private void Start(string version)
        {
            this.server = new VosServer(Address, Path.Combine(AppContext.BaseDirectory, "factory.reg"), version, 4002, this.received);
            this.server.Start();
        }

        /// <summary>
        /// Waits for a pushed file to be kept by the stand-in.
        /// </summary>
        /// <param name="name">The file name.</param>
        /// <returns>Its path.</returns>
        private string WaitFor(string name)
        {
            string path = Path.Combine(this.received, name);
            for (int i = 0; i < 50 && !File.Exists(path); i++)
            {
                Thread.Sleep(100);
            }

            return path;
        }
    }
}
