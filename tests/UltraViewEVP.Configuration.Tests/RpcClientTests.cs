/*
 * Runs RpcClient, RpcOutputParameters and SendFileState against a VosServer on loopback. The
 * constructor starts a fresh server for each test, with a GUID-named temporary folder that holds a
 * one-section registry file and a received directory. Dispose stops the server and deletes the
 * folder. The tests reach the server on the fixed ports 4000, 4001 and 4002. Call turns
 * alternating names and values into an argument dictionary and parses the reply, and FreePort
 * supplies a port with no listener.
 */
namespace UltraViewEVP.Configuration.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Security.Cryptography;
    using System.Threading;
    using UltraViewEVP.Tools;
    using VosStandIn;
    using Xunit;

    /// <summary>
    /// RpcClient, RpcOutputParameters and SendFileState against a VOS stand-in on 127.0.0.1.
    /// </summary>
    public class RpcClientTests : IDisposable
    {
        /// <summary>
        /// Holds the registry file and the received files.
        /// </summary>
        private string folder;

        /// <summary>
        /// The running stand-in.
        /// </summary>
        private VosServer server;

        /// <summary>
        /// Starts the stand-in.
        /// </summary>
        public RpcClientTests()
        {
            // A new folder per test instance keeps registry and received files apart between
            // tests, and Dispose removes it recursively.
            this.folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(this.folder);
            string registryFile = Path.Combine(this.folder, "factory.reg");
            File.WriteAllText(registryFile, "[HKEY_LOCAL_MACHINE\\SOFTWARE\\CaldaRo]\r\n");
            this.server = new VosServer("127.0.0.1", registryFile, "1.0.0 Changelist 1", 4002, Path.Combine(this.folder, "received"));
            this.server.Start();
        }

        /// <summary>
        /// Stops the stand-in and removes the temporary folder.
        /// </summary>
        public void Dispose()
        {
            // This also runs after ServerStopRaisesLinkDown has already stopped the server, so
            // Stop must tolerate a second call.
            this.server.Stop();
            Directory.Delete(this.folder, true);
        }

        /// <summary>
        /// Replies come back parsed: ints, bools, strings, bracketed names, quoted commas.
        /// </summary>
        [Fact]
        public void CallRoundTripsAndParsesTheReply()
        {
            using (RpcClient device = new RpcClient())
            {
                Assert.True(device.Connect("localhost", 4002, 5000));
                Assert.True(Call(device, "redirect", "servicePort", 4001).RpcWasCalled);
                Assert.True(Call(device, "setNetworkConfig", "hostName", "vos,one", "netMask", "255.255.0.0", "dhcpEnable", 1).RpcWasCalled);

                // Per-adapter values come back under indexed names such as hostName[0]. The parser
                // keeps the brackets in the key and types numbers as int.
                RpcOutputParameters infos = new RpcOutputParameters(device.Call("getNetworkAdapterInfos"));
                Assert.Equal(1, (int)infos.OutputParameters["networkAdapterCount"]);
                Assert.Equal("vos,one", (string)infos.OutputParameters["hostName[0]"]);
                Assert.Equal("255.255.0.0", (string)infos.OutputParameters["subnetMask[0]"]);
                Assert.Equal(1, (int)infos.OutputParameters["dhcpEnable[0]"]);

                // An unknown method still yields a parsable reply, but with RpcWasCalled false.
                Assert.False(Call(device, "noSuchMethod").RpcWasCalled);
            }

            using (RpcClient config = new RpcClient())
            {
                Assert.True(config.Connect("127.0.0.1", 4000, 5000));
                string text = "[A\\B]\n\"x\"=\"a,b\"\n";
                // Backslashes must be doubled first, or the backslashes added for quotes and
                // newlines would be doubled again. For example, the two-character end of the first
                // line, ] and a newline, becomes ]\n as three characters.
                string escaped = text.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n");
                // configLength is the unescaped length: 6 characters for the first line plus 10
                // for the second gives 16. The server reports success when the length matches.
                Assert.False((bool)Call(config, "setConfiguration", "configLength", text.Length, "configData", escaped).OutputParameters["failed"]);
                // A length of 1 does not match the data, so failed is true. Passing it as a long
                // also shows that long arguments are accepted.
                Assert.True((bool)Call(config, "setConfiguration", "configLength", 1L, "configData", escaped).OutputParameters["failed"]);

                RpcOutputParameters get = Call(config, "getConfiguration", "type", string.Empty);
                // The stored data comes back behind a REGEDIT4 header and an escaped newline,
                // while configLength still reports the 16 characters sent.
                Assert.Equal("REGEDIT4\\n" + escaped, (string)get.OutputParameters["configData"]);
                Assert.Equal(text.Length, (int)get.OutputParameters["configLength"]);
            }
        }

        /// <summary>
        /// Connecting where nothing listens fails; calls then throw.
        /// </summary>
        [Fact]
        public void ConnectFailsWhereNothingListens()
        {
            using (RpcClient client = new RpcClient())
            {
                // FreePort's port has no listener, so Connect returns false and records
                // CONNECTION_ERROR instead of throwing. A later Call throws SocketException.
                Assert.False(client.Connect("127.0.0.1", FreePort(), 5000));
                Assert.Equal(RpcErrorCode.CONNECTION_ERROR, client.LastError.Code);
                Assert.Throws<SocketException>(() => client.Call("getVersionString"));
            }
        }

        /// <summary>
        /// A call that gets no reply in time throws with LastError TIMED_OUT.
        /// </summary>
        [Fact]
        public void CallWithoutReplyTimesOut()
        {
            // The listener is never accepted from or written to, so Connect succeeds but no reply
            // ever comes. Call then throws with SocketError.TimedOut, and LastError records
            // TIMED_OUT.
            TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            try
            {
                using (RpcClient client = new RpcClient())
                {
                    Assert.True(client.Connect("127.0.0.1", ((IPEndPoint)silent.LocalEndpoint).Port, 300));
                    SocketException e = Assert.Throws<SocketException>(() => client.Call("getVersionString"));
                    Assert.Equal(SocketError.TimedOut, e.SocketErrorCode);
                    Assert.Equal(RpcErrorCode.TIMED_OUT, client.LastError.Code);
                }
            }
            finally
            {
                silent.Stop();
            }
        }

        /// <summary>
        /// A dropped link raises LinkDown once and later calls throw; Disconnect raises nothing.
        /// </summary>
        [Fact]
        public void ServerStopRaisesLinkDown()
        {
            using (RpcClient client = new RpcClient())
            using (RpcClient quiet = new RpcClient())
            {
                // The LinkDown handlers may run off the test thread, so they count with
                // Interlocked. The event lets the test wait for the first one.
                int downs = 0;
                int quietDowns = 0;
                ManualResetEvent down = new ManualResetEvent(false);
                client.LinkDown += delegate(object sender, EventArgs args) { Interlocked.Increment(ref downs); down.Set(); };
                quiet.LinkDown += delegate(object sender, EventArgs args) { Interlocked.Increment(ref quietDowns); };
                Assert.True(client.Connect("127.0.0.1", 4001, 5000));
                Assert.True(quiet.Connect("127.0.0.1", 4001, 5000));
                Assert.StartsWith("OK", client.Call("getVersionString"));
                quiet.Disconnect();

                // Stopping the server drops client's open link. The wait is bounded at 5 seconds
                // so a missing event fails the test instead of hanging it.
                this.server.Stop();
                Assert.True(down.WaitOne(5000));
                Assert.Throws<SocketException>(() => client.Call("getVersionString"));
                // Exactly one LinkDown, even after the failing Call at 347.
                Assert.Equal(1, downs);
                Assert.Equal(0, quietDowns);
            }
        }

        /// <summary>
        /// SendFileState delivers a pushed file, and signals even when nothing listens.
        /// </summary>
        [Fact]
        public void SendFileStateDeliversBytesAndAlwaysSignals()
        {
            byte[] bytes = new byte[100000];
            new Random(1).NextBytes(bytes);
            // The seed 1 makes the bytes the same on every run. pushFile receives their lowercase
            // hex MD5 and answers with the dataPort that SendFileState sends them to.
            string md5 = Convert.ToHexString(MD5.HashData(bytes)).ToLowerInvariant();
            using (RpcClient client = new RpcClient())
            {
                Assert.True(client.Connect("127.0.0.1", 4000, 5000));
                RpcOutputParameters push = Call(client, "pushFile", "fileLength", (long)bytes.Length, "fileType", 1, "fileName", "p.bin", "md5Hash", md5);
                ManualResetEvent done = new ManualResetEvent(false);
                ThreadPool.QueueUserWorkItem(new SendFileState("127.0.0.1", (int)push.OutputParameters["dataPort"], new MemoryStream(bytes), done).SendData);
                Assert.True(done.WaitOne(5000));
            }

            // The file may still be incomplete when SendData signals, so the test polls for up to
            // 5 seconds until it reaches the full length before comparing bytes.
            string file = Path.Combine(this.folder, "received", "p.bin");
            DateTime deadline = DateTime.UtcNow.AddSeconds(5);
            while (!(File.Exists(file) && new FileInfo(file).Length == bytes.Length) && DateTime.UtcNow < deadline)
            {
                Thread.Sleep(20);
            }
            Assert.Equal(bytes, File.ReadAllBytes(file));

            MemoryStream data = new MemoryStream(bytes);
            ManualResetEvent failed = new ManualResetEvent(false);
            ThreadPool.QueueUserWorkItem(new SendFileState("127.0.0.1", FreePort(), data, failed).SendData);
            Assert.True(failed.WaitOne(5000));
            Assert.False(data.CanRead);
        }

        /// <summary>
        /// Calls a method with alternating argument names and values; parses the reply.
        /// </summary>
        private static RpcOutputParameters Call(RpcClient client, string method, params object[] pairs)
        {
            // Names sit at even indexes and values at odd ones. An odd count makes pairs[i + 1]
            // throw, and a repeated name makes Add throw.
            Dictionary<string, object> args = new Dictionary<string, object>();
            for (int i = 0; i < pairs.Length; i += 2)
            {
                args.Add((string)pairs[i], pairs[i + 1]);
            }
            return new RpcOutputParameters(client.Call(method, args));
        }

        /// <summary>
        /// Finds a port where nothing listens.
        /// </summary>
        private static int FreePort()
        {
            // Port 0 lets the OS choose a free port. Stopping the listener leaves that port with
            // nothing listening.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
