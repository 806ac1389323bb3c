// Stands in for the device's server (the VOS), which is not rebuilt: just enough of its
// configuration, device and tunnel services, over the same line protocol, to run the library
// against.
namespace VosStandIn
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Security.Cryptography;
    using System.Text;
    using System.Threading;

    /// <summary>
    /// The stand-in server: the configuration service on port 4000, the device service on port
    /// 4001 and a tunnel port that redirects a connection to either. Its state is held under a
    /// lock.
    /// </summary>
    public class VosServer
    {
        /// <summary>
        /// The adapter record's names, in reply order.
        /// </summary>
        private static readonly string[] AdapterFields = { "name", "ipAddress", "subnetMask", "gateway", "broadcast", "dnsServers", "dnsSearchPath", "hostName", "dhcpEnable" };

        /// <summary>
        /// Guards the state below.
        /// </summary>
        private readonly object sync = new object();

        /// <summary>
        /// The address listened on.
        /// </summary>
        private string address;

        /// <summary>
        /// The stored registry text.
        /// </summary>
        private string configuration;

        /// <summary>
        /// The text getVersionString answers.
        /// </summary>
        private string productVersion;

        /// <summary>
        /// The tunnel port.
        /// </summary>
        private int tunnelPort;

        /// <summary>
        /// Where pushed files go.
        /// </summary>
        private string fileFolder;

        /// <summary>
        /// The one adapter: reply name to value as on the wire (strings keep their quotes).
        /// </summary>
        private Dictionary<string, string> adapter = new Dictionary<string, string>();

        /// <summary>
        /// The open listeners, pushFile data listeners included.
        /// </summary>
        private List<TcpListener> listeners = new List<TcpListener>();

        /// <summary>
        /// The open client connections.
        /// </summary>
        private List<TcpClient> clients = new List<TcpClient>();

        /// <summary>
        /// Initializes a new instance of the <see cref="VosServer"/> class.
        /// </summary>
        /// <param name="address">The IP address to listen on.</param>
        /// <param name="registryFile">The registry text the configuration starts as.</param>
        /// <param name="productVersion">The text getVersionString answers.</param>
        /// <param name="tunnelPort">The tunnel port.</param>
        /// <param name="fileFolder">Where pushed files go.</param>
        public VosServer(string address, string registryFile, string productVersion, int tunnelPort, string fileFolder)
        {
            this.address = address;
            this.configuration = File.ReadAllText(registryFile).Replace("\r\n", "\n");
            this.productVersion = productVersion;
            this.tunnelPort = tunnelPort;
            this.fileFolder = fileFolder;
            string[] values = { "eth0", address, "255.0.0.0", string.Empty, "127.255.255.255", string.Empty, string.Empty, "vos" };
            for (int i = 0; i < values.Length; i++)
            {
                this.adapter[VosServer.AdapterFields[i]] = "\"" + values[i] + "\"";
            }
            this.adapter["dhcpEnable"] = "0";
        }

        /// <summary>
        /// Listens on ports 4000, 4001 and the tunnel port; returns once listening.
        /// </summary>
        public void Start()
        {
            int[] ports = { 4000, 4001, this.tunnelPort };
            foreach (int port in ports)
            {
                TcpListener listener = new TcpListener(IPAddress.Parse(this.address), port);
                listener.Start();
                lock (this.sync)
                {
                    this.listeners.Add(listener);
                }
                int service = port == this.tunnelPort ? 0 : port;
                Thread acceptor = new Thread(delegate() { this.Accept(listener, service); });
                acceptor.IsBackground = true;
                acceptor.Start();
            }
        }

        /// <summary>
        /// Closes the listeners and every open connection, so clients see their link drop.
        /// </summary>
        public void Stop()
        {
            lock (this.sync)
            {
                foreach (TcpListener listener in this.listeners)
                {
                    listener.Stop();
                }
                foreach (TcpClient client in this.clients)
                {
                    client.Close();
                }
                this.listeners.Clear();
                this.clients.Clear();
            }
        }

        /// <summary>
        /// Splits arguments into name and value as on the wire; commas inside quotes do not
        /// split, and a backslash there hides the next character from the closing-quote search.
        /// </summary>
        /// <param name="text">The text after the method name.</param>
        /// <returns>The values by name.</returns>
        private static Dictionary<string, string> ParseArgs(string text)
        {
            Dictionary<string, string> args = new Dictionary<string, string>();
            int i = 0;
            while (i < text.Length)
            {
                int equals = text.IndexOf('=', i);
                if (equals < 0)
                {
                    break;
                }
                int end = equals + 1;
                if (end < text.Length && text[end] == '"')
                {
                    end++;
                    while (end < text.Length && text[end] != '"')
                    {
                        end += text[end] == '\\' ? 2 : 1;
                    }
                    end = Math.Min(end + 1, text.Length);
                }
                else
                {
                    end = text.IndexOf(',', end);
                    end = end < 0 ? text.Length : end;
                }
                args[text.Substring(i, equals - i)] = text.Substring(equals + 1, end - equals - 1);
                i = end + 1;
            }
            return args;
        }

        /// <summary>
        /// Removes the quotes around a string value.
        /// </summary>
        /// <param name="value">The value as on the wire.</param>
        /// <returns>The text between the quotes.</returns>
        private static string Unquote(string value)
        {
            return value.Substring(1, value.Length - 2);
        }

        /// <summary>
        /// Undoes the caller's escaping in one pass: \\ to a backslash, \" to a quote, \n to a
        /// newline.
        /// </summary>
        /// <param name="text">The escaped text.</param>
        /// <returns>The plain text.</returns>
        private static string Unescape(string text)
        {
            StringBuilder plain = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\\' && i + 1 < text.Length)
                {
                    i++;
                    plain.Append(text[i] == 'n' ? '\n' : text[i]);
                }
                else
                {
                    plain.Append(text[i]);
                }
            }
            return plain.ToString();
        }

        /// <summary>
        /// Reads one line ended by a newline (a carriage return is kept as data).
        /// </summary>
        /// <param name="input">The stream to read.</param>
        /// <returns>The line, or null at the end of the stream.</returns>
        private static string ReadLine(Stream input)
        {
            MemoryStream line = new MemoryStream();
            int next;
            while ((next = input.ReadByte()) != '\n')
            {
                if (next < 0)
                {
                    return null;
                }
                line.WriteByte((byte)next);
            }
            return Encoding.UTF8.GetString(line.ToArray());
        }

        /// <summary>
        /// Accepts connections until the listener stops, serving each on its own thread.
        /// </summary>
        /// <param name="listener">The listener.</param>
        /// <param name="service">4000 or 4001, or 0 for the tunnel port.</param>
        private void Accept(TcpListener listener, int service)
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    lock (this.sync)
                    {
                        this.clients.Add(client);
                    }
                    Thread server = new Thread(delegate() { this.Serve(client, service); });
                    server.IsBackground = true;
                    server.Start();
                }
            }
            catch (Exception)
            {
                // Stop closed the listener.
            }
        }

        /// <summary>
        /// Answers each request line of a connection with one reply line until it closes.
        /// </summary>
        /// <param name="client">The connection.</param>
        /// <param name="service">4000 or 4001, or 0 until a tunnel connection is redirected.</param>
        private void Serve(TcpClient client, int service)
        {
            try
            {
                NetworkStream stream = client.GetStream();
                Stream input = new BufferedStream(stream);
                string line;
                while ((line = VosServer.ReadLine(input)) != null)
                {
                    string reply;
                    try
                    {
                        reply = this.Answer(line, ref service);
                    }
                    catch (Exception e)
                    {
                        reply = "ERROR " + e.Message;
                    }
                    byte[] bytes = Encoding.UTF8.GetBytes(reply + "\n");
                    stream.Write(bytes, 0, bytes.Length);
                }
            }
            catch (Exception)
            {
                // The client or Stop closed the connection.
            }
            finally
            {
                lock (this.sync)
                {
                    this.clients.Remove(client);
                }
                client.Close();
            }
        }

        /// <summary>
        /// Answers one request.
        /// </summary>
        /// <param name="line">The request line.</param>
        /// <param name="service">The connection's service; a redirect sets it.</param>
        /// <returns>The reply line.</returns>
        private string Answer(string line, ref int service)
        {
            int space = line.IndexOf(' ');
            string method = space < 0 ? line : line.Substring(0, space);
            Dictionary<string, string> args = VosServer.ParseArgs(space < 0 ? string.Empty : line.Substring(space + 1));
            lock (this.sync)
            {
                if (service == 0)
                {
                    string port;
                    if (method != "redirect" || !args.TryGetValue("servicePort", out port) || (port != "4000" && port != "4001"))
                    {
                        return "ERROR the first call must be redirect servicePort=4000 or 4001";
                    }
                    service = int.Parse(port, CultureInfo.InvariantCulture);
                    return "OK";
                }
                if (service == 4000 && method == "setConfiguration")
                {
                    string data = VosServer.Unescape(VosServer.Unquote(args["configData"]));
                    if (data.Length != int.Parse(args["configLength"], CultureInfo.InvariantCulture))
                    {
                        return "OK failed=true,status=\"configLength does not match the data\"";
                    }
                    this.configuration = data;
                    return "OK failed=false,status=\"OK\"";
                }
                if (service == 4000 && method == "getConfiguration")
                {
                    string escaped = this.configuration.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\n", "\\n");
                    return "OK configData=\"REGEDIT4\\n" + escaped + "\",configLength=" + this.configuration.Length.ToString(CultureInfo.InvariantCulture) + ",failed=false,status=\"OK\"";
                }
                if (service == 4000 && method == "notify")
                {
                    Console.WriteLine("notify type=" + args["type"] + " service=" + args["service"] + " action=" + args["action"]);
                    return "OK retryReason=0,retryExtendedReason=\"\"";
                }
                if (service == 4000 && method == "pushFile")
                {
                    TcpListener listener = new TcpListener(IPAddress.Parse(this.address), 0);
                    listener.Start();
                    this.listeners.Add(listener);
                    long length = long.Parse(args["fileLength"], CultureInfo.InvariantCulture);
                    string fileName = VosServer.Unquote(args["fileName"]);
                    string md5Hash = VosServer.Unquote(args["md5Hash"]);
                    Thread receiver = new Thread(delegate() { this.Receive(listener, length, fileName, md5Hash); });
                    receiver.IsBackground = true;
                    receiver.Start();
                    return "OK failed=false,status=\"OK\",dataPort=" + ((IPEndPoint)listener.LocalEndpoint).Port.ToString(CultureInfo.InvariantCulture);
                }
                if (service == 4001 && method == "getVersionString")
                {
                    return "OK ProductVersion=\"" + this.productVersion + "\"";
                }
                if (service == 4001 && method == "getNetworkAdapterInfos")
                {
                    StringBuilder reply = new StringBuilder("OK networkAdapterCount=1");
                    foreach (string field in VosServer.AdapterFields)
                    {
                        reply.Append(',').Append(field).Append("[0]=").Append(this.adapter[field]);
                    }
                    return reply.ToString();
                }
                if (service == 4001 && method == "setNetworkConfig")
                {
                    foreach (KeyValuePair<string, string> arg in args)
                    {
                        string field = arg.Key == "adapterName" ? "name" : arg.Key == "netMask" ? "subnetMask" : arg.Key;
                        if (this.adapter.ContainsKey(field))
                        {
                            this.adapter[field] = arg.Value;
                        }
                    }
                    return "OK";
                }
            }
            return "ERROR unknown method " + method;
        }

        /// <summary>
        /// Takes one pushFile connection, reads its bytes until it closes, and keeps them in the
        /// file folder if their count and MD5 match the announcement.
        /// </summary>
        /// <param name="listener">The data listener; stopped afterwards.</param>
        /// <param name="length">The announced byte count.</param>
        /// <param name="fileName">The file name.</param>
        /// <param name="md5Hash">The announced lowercase hex MD5.</param>
        private void Receive(TcpListener listener, long length, string fileName, string md5Hash)
        {
            try
            {
                MemoryStream bytes = new MemoryStream();
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    client.GetStream().CopyTo(bytes);
                }
                string hash = Convert.ToHexString(MD5.HashData(bytes.ToArray())).ToLowerInvariant();
                if (bytes.Length == length && hash == md5Hash)
                {
                    Directory.CreateDirectory(this.fileFolder);
                    File.WriteAllBytes(Path.Combine(this.fileFolder, Path.GetFileName(fileName)), bytes.ToArray());
                }
                else
                {
                    Console.WriteLine("pushFile " + fileName + ": got " + bytes.Length + " bytes, MD5 " + hash + "; announced " + length + " bytes, MD5 " + md5Hash + "; not kept");
                }
            }
            catch (Exception)
            {
                // Stop closed the listener or the connection.
            }
            finally
            {
                lock (this.sync)
                {
                    this.listeners.Remove(listener);
                }
                listener.Stop();
            }
        }
    }
}
