namespace UltraViewEVP.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Net.Sockets;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Xml;
    using System.Xml.Schema;
    using UltraViewEVP.Configuration.XmlTranslator.Properties;
    using UltraViewEVP.Configuration.Registry;
    using UltraViewEVP.Tools;
    using UltraViewEVP.Vos;

    /// <summary>
    /// One instance holds one configuration connection on port 4000 plus short-lived clients on
    /// port 4001 for version and network calls. Connect, Disconnect, SetConfiguration,
    /// GetConfiguration and GetVOSVersion report failure through lastError, read with GetLastError,
    /// instead of throwing.
    /// </summary>
    public class VWConfigure : IDisposable
    {
        /// <summary>
        /// Suffix on the address given to Connect that routes the connection through a tunnel port.
        /// </summary>
        internal const string TunnelStamp = "?tunnelport=";

        public delegate void LinkDownEventHandler(object sender, EventArgs args);

        private List<string> restartedManagers = new List<string>();
        private VWRegistry registry;
        private bool isConnected;
        private bool isVersionCorrect;
        private bool didRpcMethodFailed;

        private RpcClient rpcClient;
        private XmlDocument xmlConfiguration;
        private int tunnelPort;
        private Dictionary<ExternalFile, RequiredFileType> externalFileInfo;

        protected enum SupportedFormats
        {
            VWREGISTRY, /// Registry file format.
            VWXML /// XML file format.
        }

        string ipaddress = string.Empty;
        int timeout = 5000;
        VWError lastError = new VWError(VWErrorCode.NO_ERROR);
        private static List<string> supportedPtzProtocols = new List<string>();

        #region constructors and destructors

        /// ------------------------------------------------------------------------------------
        /// <summary>
        /// Initializes a new instance of the <see cref="VWConfigure"/> class.
        /// </summary>
        /// ------------------------------------------------------------------------------------
        public VWConfigure()
        {
            rpcClient = new RpcClient();
        }

        /// ------------------------------------------------------------------------------------
        /// <summary>
        /// Initializes static members of the <see cref="VWConfigure"/> class: the supported PTZ
        /// protocols are the ones the configuration schema names.
        /// </summary>
        /// ------------------------------------------------------------------------------------
        static VWConfigure()
        {
            XmlDocument schema = new XmlDocument();
            schema.LoadXml(Resources.VWConfiguration);
            XmlNamespaceManager namespaces = new XmlNamespaceManager(schema.NameTable);
            namespaces.AddNamespace("xs", XmlSchema.Namespace);
            foreach (XmlNode protocol in schema.SelectNodes("//xs:simpleType[@name='PtzProtocol']//xs:enumeration/@value", namespaces))
            {
                supportedPtzProtocols.Add(protocol.Value);
            }
        }

        /// ------------------------------------------------------------------------------------
        /// <summary>
        /// Finalizes an instance of the <see cref="VWConfigure"/> class.
        /// </summary>
        /// ------------------------------------------------------------------------------------
        ~VWConfigure()
        {
            Dispose(false);
        }

        /// ------------------------------------------------------------------------------------
        /// <summary>
        /// Occurs when the VOS connection goes down, it's less troublesome with a single interface to the VOS functions.
        /// </summary>
        /// ------------------------------------------------------------------------------------
        public event LinkDownEventHandler LinkDown;

        /// ------------------------------------------------------------------------------------
        /// <summary>
        /// Gets or sets a <seealso cref="List{T}"/> of strings indicating what managers have been restarted.
        /// This can be used so that the interface can show a users what managers have been restarted.
        /// </summary>
        /// <value>The restarted managers.</value>
        /// ------------------------------------------------------------------------------------
        public List<string> RestartedManagers
        {
            get
            {
                return this.restartedManagers;
            }
            set
            {
                this.restartedManagers = value;
            }
        }

        /// ------------------------------------------------------------------------------------
        /// <summary>
        /// Gets the supported PTZ protocols.
        /// </summary>
        /// <value>The supported PTZ protocols.</value>
        /// ------------------------------------------------------------------------------------
        public static List<string> SupportedPtzProtocols
        {
            get
            {
                return supportedPtzProtocols;
            }
        }

        /// ------------------------------------------------------------------------------------
        /// <summary>
        /// Gets the version info (assembly only, does not contact the VOS).
        /// </summary>
        /// <value>The version.</value>
        /// ------------------------------------------------------------------------------------
        public string Version
        {
            get
            {
                // The assembly is looked up from the runtime type, so a subclass in another
                // assembly reports that assembly's version. This value is the tool side of
                // CompareVersions.
                return System.Reflection.Assembly.GetAssembly(GetType()).GetName().Version.ToString();
            }
        }

        public bool IsConnected
        {
            get
            {
                return isConnected;
            }
        }

        /// ------------------------------------------------------------------------------------
        /// <summary>
        /// Gets or sets the RPC timeout in milliseconds (5 seconds by default).
        /// </summary>
        /// <value>The timeout.</value>
        /// ------------------------------------------------------------------------------------
        public int Timeout
        {
            get { return this.timeout; }
            // This is read at each Connect and by each auxiliary client, so a change takes effect
            // on the next connection.
            set { this.timeout = value; }
        }

        #endregion

        /// ------------------------------------------------------------------------------------
        /// <summary>
        /// Generates the md5 hash code for the file specified in the file name.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>Returns the md5 hash code or String.Empty if it failed.</returns>
        /// ------------------------------------------------------------------------------------
        public static string GetMd5HashFromFile(string fileName)
        {
            FileStream fileToBeHashed = null;
            try
            {
                // Only a missing file is rewrapped. Other I/O errors, such as a missing directory
                // or denied access, propagate unchanged.
                fileToBeHashed = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            }
            catch (FileNotFoundException fnfe)
            {
                throw new Exception("Could not open file to get Md5 Hash: " + fnfe.ToString());
            }

            MD5 md5Hasher = new MD5CryptoServiceProvider();

            byte[] hashBytes = md5Hasher.ComputeHash(fileToBeHashed);
            fileToBeHashed.Close();

            StringBuilder sBuilder = new StringBuilder();

            for (int i = 0; i < hashBytes.Length; i++)
            {
                // Each of the 16 hash bytes becomes two lowercase hex digits, so the result is
                // always 32 characters.
                sBuilder.Append(hashBytes[i].ToString("x2", CultureInfo.InvariantCulture));
            }

            return sBuilder.ToString();
        }


        /// ------------------------------------------------------------------------------------
        /// <summary>
        /// Establishes a connection to the CaldaRo Vos at the specified ipaddress.
        /// </summary>
        /// <param name="ipaddress">The IP address of the machine to connect to.</param>
        /// <returns></returns>
        /// ------------------------------------------------------------------------------------
        public bool Connect(string ipaddress)
        {
            bool success = true;

            // A second Connect is refused, so Disconnect must be called first.
            if (isConnected)
            {
                // Already connected, so disconnect and try again.
                this.lastError = new VWError(VWErrorCode.ALREADY_CONNECTED);
                return false;
            }
            this.lastError = new VWError(VWErrorCode.NO_ERROR);
            try
            {

                if (ipaddress.Contains(TunnelStamp))
                {
                    string port = ipaddress.Substring(ipaddress.IndexOf(VWConfigure.TunnelStamp) + VWConfigure.TunnelStamp.Length);
                    int.TryParse(port, out this.tunnelPort);
                    ipaddress = ipaddress.Substring(0, ipaddress.IndexOf(VWConfigure.TunnelStamp));
                }
                else
                {
                    this.tunnelPort = 0;
                }
                this.ipaddress = ipaddress;

                if (this.tunnelPort > 0)
                {
                    success = this.rpcClient.Connect(this.ipaddress, this.tunnelPort, this.timeout);
                    if (success)
                    {
                        Dictionary<string, object> args = new Dictionary<string, object>();
                        args.Add("servicePort", 4000);

                        // Through a tunnel, the first call names service port 4000, the same port
                        // a direct connection uses. The reply is not checked.
                        this.rpcClient.Call("redirect", args);
                    }
                }
                else
                {
                    success = this.rpcClient.Connect(this.ipaddress, 4000, this.timeout);
                }
                if (success)
                {
                    rpcClient.LinkDown -= new RpcClient.LinkDownEventHandler(RpcClient_LinkDown);
                    rpcClient.LinkDown += new RpcClient.LinkDownEventHandler(RpcClient_LinkDown);
                    isConnected = true;
                }
                else if (this.rpcClient.LastError.Code == RpcErrorCode.TIMED_OUT)
                {
                    this.lastError = new VWError(VWErrorCode.TIMED_OUT);
                }
                else
                {
                    this.lastError = new VWError(VWErrorCode.CONNECTION_ERROR);
                }
            }
            catch (Exception e)
            {
                // There is a problem connecting to the host server.
                this.lastError = new VWError(VWErrorCode.CONNECTION_ERROR, e.Message);
                success = false;
            }

            return success;
        }

        /// ------------------------------------------------------------------------------------
        /// <summary>
        /// Disconnects from the CaldaRo Vos.
        /// </summary>
        /// <returns>True if successful, else, false.</returns>
        /// ------------------------------------------------------------------------------------
        public bool Disconnect()
        {
            this.lastError = new VWError(VWErrorCode.NO_ERROR);
            bool success = true;

            try
            {
                rpcClient.Disconnect();
                isConnected = false;
            }
            catch (Exception e)
            {
                this.lastError = new VWError(VWErrorCode.CONNECTION_ERROR, e.Message);
                success = false;
            }

            return success;
        }

        /// ------------------------------------------------------------------------------------
        /// <summary>
        /// Sets the configuration.
        /// </summary>
        /// <param name="config">The configuration, at the moment <b>only XML</b> is supported.</param>
        /// <param name="hashcode">The hashcode.</param>
        /// <returns>
        /// True if successful, else, false.
        /// </returns>
        /// ------------------------------------------------------------------------------------
        public bool SetConfiguration(string config, out string hashcode)
        {
            // Each public operation starts from NO_ERROR, so lastError only describes the most
            // recent call; a server failure of an earlier call is forgotten too.
            this.lastError = new VWError(VWErrorCode.NO_ERROR);
            this.didRpcMethodFailed = false;
            bool success = true;
            hashcode = string.Empty;

            try
            {
                // A failed version query returns null. The Replace below then throws, and the call
                // ends in the general catch, which overwrites the lastError set by GetVOSVersion.
                string vosVersion = this.GetVOSVersion();
                // Example: a server string of the form 3.2.1 Changelist 4567 becomes 3.2.1.4567,
                // which gives the four fields CompareVersions expects.
                vosVersion = vosVersion.Replace(" Changelist ", "."); // We replace things as we don't want our tool 
                // to think this is an invalid version number.
                this.CompareVersions(this.Version, vosVersion);

                // Check for valid xml.
                this.ValidateConfiguration(config);

                // Set the XML configuration data.
                this.SetConfigurationFile(config, SupportedFormats.VWXML);
                // ConvertXml2Reg fills both registry and externalFileInfo, which
                // WriteConfiguration uses. It must follow SetConfigurationFile, which loads
                // xmlConfiguration.
                this.ConvertXml2Reg();
                this.WriteConfiguration();

                // This is to show the user what configuration they are really getting.
                // The user might be sent a valid InnerText, but the value is set to zero or some
                // other value that the EVP would deem is a valid configuration, meaning the VOS
                // will complain when we try to get the actual configuration. Thus, be TRUTHFUL to
                // the user with the actual configuration. Hopefully this makes the user smarter to 
                // what he or she is actually receiving rather than not really know what they've got.
                ReadConfiguration();

                // The hash covers the registry as read back from the server, before adapter
                // settings are pushed below. The boolean result of SetNetworkConfiguration is not
                // checked, so adapter changes never fail this call.
                hashcode = this.GetMd5Hash(registry.Root.ToString());

                // Sets the network adapter configuration
                this.SetNetworkConfiguration();
            }
            catch (SocketException e)
            {
                success = false;

                if (this.rpcClient.LastError.Code == RpcErrorCode.TIMED_OUT)
                {
                    this.lastError = new VWError(VWErrorCode.TIMED_OUT, e.Message);
                }
                else if (!this.IsConnected)
                {
                    this.lastError = new VWError(VWErrorCode.CONNECTION_ERROR, e.Message);
                }
                else
                {
                    this.lastError = new VWError(VWErrorCode.CONFIGURATION_INVALID, e.Message);
                }
            }
            catch (Exception e)
            {
                success = false;

                // The checks run in order: a lost connection first, then a version mismatch, then
                // a failure reported by the server.
                if (!this.IsConnected)
                {
                    this.lastError = new VWError(VWErrorCode.CONNECTION_ERROR, e.Message);
                }
                else if (!this.isVersionCorrect)
                {
                    this.lastError = new VWError(VWErrorCode.INCORRECT_VERSION, e.Message);
                }
                else if (this.didRpcMethodFailed)
                {
                    this.lastError = new VWError(VWErrorCode.VOS_ERROR, e.Message);
                }
                else
                {
                    this.lastError = new VWError(VWErrorCode.CONFIGURATION_INVALID, e.Message);
                }
            }

            return success;
        }

        /// ------------------------------------------------------------------------------------
        /// <summary>
        /// Gets the configuration.
        /// </summary>
        /// <param name="hashcode">The hashcode.</param>
        /// <returns>
        /// Returns the configuration in XML.
        /// </returns>
        /// ------------------------------------------------------------------------------------
        public string GetConfiguration(out string hashcode)
        {
            this.lastError = new VWError(VWErrorCode.NO_ERROR);
            string configuration = string.Empty;
            hashcode = string.Empty;

            try
            {
                string vosVersion = this.GetVOSVersion();
                vosVersion = vosVersion.Replace(" Changelist ", "."); // We replace things as we don't want our tool 
                // to think this is an invalid version number.
                this.CompareVersions(this.Version, vosVersion);

                this.ReadConfiguration();
                // The hash is taken before the network keys and VosVersion are added below, so it
                // does not cover them.
                hashcode = this.GetMd5Hash(registry.Root.ToString());

                // Gets the network adapter configuration and stores it to the registry, 
                // that way we know what the actual network settings are on the VOS and not what 
                // thinks are.
                this.GetNetworkConfiguration();

                // We must do this so the XML has the correct version.
                VWRegistryNode node = registry.Root.FindSubNode("HKEY_LOCAL_MACHINE\\SOFTWARE\\CaldaRo\\Surveillance Services");
                // VosVersion is written into the registry so that Reg2Xml carries the server
                // version into the returned XML.
                if (node.SubKeys.ContainsKey("VosVersion"))
                {
                    node.SubKeys["VosVersion"].SetValue(vosVersion);
                }
                else
                {
                    node.AddSubKey("VosVersion", vosVersion);
                }

                this.ConvertReg2Xml();
                configuration = this.GetConfigurationFile(SupportedFormats.VWXML);
            }
            catch (SocketException e)
            {
                // A socket failure leaves the result as an empty string, while other failures
                // return null.
                if (this.rpcClient.LastError.Code == RpcErrorCode.TIMED_OUT)
                {
                    this.lastError = new VWError(VWErrorCode.TIMED_OUT, e.Message);
                }
                else if (!this.IsConnected)
                {
                    this.lastError = new VWError(VWErrorCode.CONNECTION_ERROR, e.Message);
                }
                else
                {
                    this.lastError = new VWError(VWErrorCode.CONFIGURATION_INVALID, e.Message);
                }
            }
            catch (Exception e)
            {
                configuration = null;

                if (!this.IsConnected)
                {
                    this.lastError = new VWError(VWErrorCode.CONNECTION_ERROR, e.Message);
                }
                else if (!this.isVersionCorrect)
                {
                    this.lastError = new VWError(VWErrorCode.INCORRECT_VERSION, e.Message);
                }
                else
                {
                    this.lastError = new VWError(VWErrorCode.CONFIGURATION_INVALID, e.Message);
                }
            }

            return configuration;
        }

        /// ------------------------------------------------------------------------------------
        /// <summary>
        /// Gets the VOS version from the VOS
        /// </summary>
        /// <returns></returns>
        /// ------------------------------------------------------------------------------------
        public string GetVOSVersion()
        {
            string vosVersion = string.Empty;
            // This is a separate short-lived client on port 4001, or redirected there through
            // the tunnel, so the configuration connection on port 4000 is not used. It relies
            // on the ipaddress and tunnelPort left by the last Connect call.
            RpcClient client = new RpcClient();
            try
            {
                bool success = true;
                if (this.tunnelPort > 0)
                {
                    success = client.Connect(this.ipaddress, this.tunnelPort, this.timeout);

                    if (success)
                    {
                        Dictionary<string, object> args = new Dictionary<string, object>();
                        args.Add("servicePort", 4001);

                        client.Call("redirect", args);
                    }
                }
                else
                {
                    success = client.Connect(this.ipaddress, 4001, this.timeout);
                }
                string response = client.Call("getVersionString");
                RpcOutputParameters outputParameters = new RpcOutputParameters(response);
                // If the reply was not a valid RPC result, the empty string is returned.
                if (outputParameters.RpcWasCalled)
                {
                    vosVersion = (string)outputParameters.OutputParameters["ProductVersion"];
                }
            }
            catch (SocketException se)
            {
                if (client.LastError.Code == RpcErrorCode.TIMED_OUT)
                {
                    this.lastError = new VWError(VWErrorCode.TIMED_OUT, se.Message);
                }
                else
                {
                    this.lastError = new VWError(VWErrorCode.CONNECTION_ERROR, se.Message);
                }

                vosVersion = null;
            }
            catch (Exception e)
            {
                this.lastError = new VWError(VWErrorCode.CONNECTION_ERROR, e.Message);
                vosVersion = null;
            }
            finally
            {
                client.Disconnect();
            }

            return vosVersion;
        }

        /// ------------------------------------------------------------------------------------
        /// <summary>
        /// Gets the time length in seconds.
        /// </summary>
        /// <param name="videoInputManufacturer">The video input manufacturer.</param>
        /// <param name="bandwidth">The bandwidth.</param>
        /// <param name="width">The width of the video.</param>
        /// <param name="height">The height of the video.</param>
        /// <param name="storageSpace">The storage space.</param>
        /// <param name="codecString">The codec.</param>
        /// <returns>Returns the time length in seconds.</returns>
        /// ------------------------------------------------------------------------------------
        public int GetTimeLength(string videoInputManufacturer, int bandwidth, int width, int height, int storageSpace, string codecString)
        {
            Codecs codecValue = Codecs.MPEG4;
            // The match is case-sensitive. Any codec text without MJPEG, including empty text, is
            // treated as MPEG4, and a null codecString throws.
            if (codecString.Contains("MJPEG"))
            {
                codecValue = Codecs.MJPEG;
            }

            Manufacturers manufacturerValue = VideoInput.GetManufacturerId(videoInputManufacturer);

            // A throwaway VideoInput with one stream is built only to reuse the stream's estimate.
            // Nothing is sent to the server.
            VideoInput videoInput = new VideoInput(manufacturerValue, string.Empty);
            videoInput.Streams.Add(new StreamSource());
            videoInput.RebuildHierarchy();
            videoInput.PrimaryStream.Bandwidth = bandwidth;
            videoInput.PrimaryStream.Codec = codecValue;
            videoInput.PrimaryStream.Resolution.Width = width;
            videoInput.PrimaryStream.Resolution.Height = height;

            return videoInput.PrimaryStream.GetTimeLength(storageSpace);
        }

        /// ------------------------------------------------------------------------------------
        /// <summary>
        /// Gets the last error.
        /// </summary>
        /// <returns>Returns a type of error that has occurred.</returns>
        /// ------------------------------------------------------------------------------------
        public VWError GetLastError()
        {
            return this.lastError;
        }

        #region Disposing

        /// ------------------------------------------------------------------------------------
        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or 
        /// resetting unmanaged resources.
        /// </summary>
        /// ------------------------------------------------------------------------------------
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// ------------------------------------------------------------------------------------
        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; 
        /// <c>false</c> to release only unmanaged resources.</param>
        /// ------------------------------------------------------------------------------------
        protected virtual void Dispose(bool disposing)
        {
            // Repeat calls do nothing.
            if (!this.disposed)
            {
                // rpcClient is disposed only on an explicit Dispose. From the finalizer, other
                // managed objects may already have been finalized.
                if (disposing)
                {
                    this.rpcClient.Dispose();
                }
                this.disposed = true;
            }
        }
        #endregion

        #region translation

        /// ------------------------------------------------------------------------------------
        /// <summary>
        /// Sets the configuration file.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="format">The format of the source.</param>
        /// ------------------------------------------------------------------------------------
        protected void SetConfigurationFile(string data, SupportedFormats format)
        {
            try
            {
                switch (format)
                {
                    case SupportedFormats.VWXML:
                        this.xmlConfiguration = new XmlDocument();
                        this.xmlConfiguration.LoadXml(data);
                        break;
                    case SupportedFormats.VWREGISTRY:
                        this.registry = new VWRegistry(data);
                        break;
                }
            }
            catch (Exception e)
            {
                // Load failures are wrapped, so SetConfiguration sees a plain Exception and maps
                // it by connection and version state.
                throw new Exception("[RalroLinTranslator] Seting of configuration has failed.", e);
            }
        }

        /// ------------------------------------------------------------------------------------
        /// <summary>
        /// Converts the registry configuration to the XML configuration.
        /// </summary>
        /// ------------------------------------------------------------------------------------
        protected void ConvertReg2Xml()
        {
            // This replaces xmlConfiguration entirely with the translation of the current
            // registry.
            Reg2Xml guiXml = new Reg2Xml(registry.Root.ToString());
            xmlConfiguration = guiXml.GetConfiguration();
        }

        /// ------------------------------------------------------------------------------------
        /// <summary>
        /// Converts the XML configuration to the registry configuration.
        /// </summary>
        /// ------------------------------------------------------------------------------------
        protected void ConvertXml2Reg()
        {
            Xml2Reg translateToVOS = new Xml2Reg(xmlConfiguration.InnerXml);
            this.registry = translateToVOS.GetConfiguration();
            this.externalFileInfo = translateToVOS.FileList;
        }

        /// ------------------------------------------------------------------------------------
        /// <summary>
        /// Gets the configuration file.
        /// </summary>
        /// <param name="format">The format</param>
        /// <returns>Returns the configuration in the specified format.</returns>
        /// ------------------------------------------------------------------------------------
        protected string GetConfigurationFile(SupportedFormats format)
        {
            string data = string.Empty;
            try
            {
                switch (format)
                {
                    case SupportedFormats.VWXML:
                        data = this.xmlConfiguration.InnerXml;
                        break;
                    case SupportedFormats.VWREGISTRY:
                        data = registry.Root.ToString();
                        break;
                }
            }
            catch (Exception e)
            {
                throw new Exception("[RalroLinTranslator] Getting of configuration has failed.", e);
            }

            return data;
        }

        #endregion

        #region RPC comm

        /// ------------------------------------------------------------------------------------
        /// <summary>
        /// Writes the configuration.
        /// </summary>
        /// ------------------------------------------------------------------------------------
        protected void WriteConfiguration()
        {
            Dictionary<string, object> rpcParams = new Dictionary<string, object>();
            // The new registry text is captured before GetConfiguration runs, because that call
            // replaces this.registry with what the server currently holds. ModelComparator below
            // then compares this captured text against the server's previous state.
            string configurationData = registry.Root.ToString();
            string configFixed = string.Empty;
            List<string> modelComparatorChanges = new List<string>();
            string oldConfigData = string.Empty;

            // This reads the server's current configuration into this.registry and
            // xmlConfiguration, and resets lastError to NO_ERROR. Its out value is the MD5 hash of
            // that registry text. Failures inside it are recorded in lastError, not thrown, so the
            // write goes ahead regardless; the server's state is then unknown, and the comparison
            // below starts from an empty configuration.
            this.GetConfiguration(out oldConfigData);
            if (this.lastError.Code != VWErrorCode.NO_ERROR)
            {
                this.registry = null;
            }

            int dataLength = configurationData.Length;
            // Backslashes must be doubled first. Escaping quotes or newlines first would have
            // their added backslashes doubled again. Example: the text a\b"c followed by a newline
            // becomes a\\b\"c\n.
            configFixed = configurationData.Replace("\\", @"\\");
            configFixed = configFixed.Replace("\"", @"\""");
            configFixed = configFixed.Replace("\n", "\\n");

            // configLength is the length before escaping, so it can be smaller than the length of
            // configData.
            rpcParams.Add("configLength", dataLength);
            rpcParams.Add("configData", configFixed);
            string response = this.rpcClient.Call("setConfiguration", rpcParams);
            RpcOutputParameters outputParameters = new RpcOutputParameters(response);

            if (!outputParameters.RpcWasCalled)
            {
                throw new Exception("Rpc method was not properly called.");
            }

            if ((bool)outputParameters.OutputParameters["failed"])
            {
                this.didRpcMethodFailed = true;
                throw new Exception((string)outputParameters.OutputParameters["status"]);
            }

            if (this.externalFileInfo != null && this.externalFileInfo.Count > 0)
            {
                SendFiles();
            }

            // Compare models
            ModelComparator modelComparator = new ModelComparator(configurationData, this.registry);
            modelComparatorChanges = modelComparator.CompareModels();
            int i = 0;
            string restartDebugInfoString = string.Empty;

            Dictionary<string, object> notifyParams = new Dictionary<string, object>();

            this.RestartedManagers.Clear(); // We have to clear this, it is a public variable that
            // is used for the GUI.

            while (i < modelComparatorChanges.Count)
            {
                // The comparator's result is a flat list of triples: type, service, action. i
                // advances by 3, so the count must be a multiple of 3 or the reads at i + 1 and i
                // + 2 go out of range. An empty type marks an all-managers restart.
                string typeStr = modelComparatorChanges[i];
                if (typeStr == string.Empty)
                {
                    // For the "All managers restarted type.
                    restartDebugInfoString = " All managers restarted.";
                }
                else
                {
                    restartDebugInfoString = " Restarted " + typeStr + " manager " +
                        modelComparatorChanges[i + 1] + " with action " + modelComparatorChanges[i + 2];
                }

                // Only send one notify change per service and changetype (avoid duplicates)
                if (!this.RestartedManagers.Contains(restartDebugInfoString))
                {
                    // The duplicate check is keyed on the text shown to the user. Every triple
                    // with an empty type maps to the same " All managers restarted." text, so only
                    // the first such triple is notified.
                    notifyParams.Clear();
                    notifyParams.Add("type", modelComparatorChanges[i]);
                    notifyParams.Add("service", modelComparatorChanges[i + 1]);
                    notifyParams.Add("action", modelComparatorChanges[i + 2]);
                    response = this.rpcClient.Call("notify", notifyParams);
                    // The entry is recorded before the reply is checked, so after a failed notify
                    // the list still names that manager.
                    this.RestartedManagers.Add(restartDebugInfoString);

                    outputParameters = new RpcOutputParameters(response);

                    if (!outputParameters.RpcWasCalled)
                    {
                        throw new Exception("Rpc method was not properly called.");
                    }

                    // Any retry reason other than RETRY_DO_NOT aborts the loop, and the remaining
                    // triples are not notified.
                    if ((int)outputParameters.OutputParameters["retryReason"] != (int)RepeastRestartReason.RETRY_DO_NOT)
                    {
                        this.didRpcMethodFailed = true;
                        throw new Exception((string)outputParameters.OutputParameters["retryExtendedReason"]);
                    }
                }
                i += 3;
            }

            // After a completed write the list is never empty; this text stands for no restarts.
            if (RestartedManagers.Count == 0)
            {
                RestartedManagers.Add(" No manager was restarted.");
            }
        }


        /// ------------------------------------------------------------------------------------
        /// <summary>
        /// Helper method to SetConfiguration, send new files on the vos.
        /// </summary>
        /// ------------------------------------------------------------------------------------
        protected void SendFiles()
        {
            List<System.Threading.ManualResetEvent> doneEvents = new List<System.Threading.ManualResetEvent>();
            Dictionary<string, object> rpcParams = new Dictionary<string, object>();
            int eventCount = 0;

            // Each file is announced with pushFile (size, type, name, MD5). The server replies
            // with a dataPort, and the bytes go over a separate connection to that port.
            foreach (ExternalFile file in externalFileInfo.Keys)
            {
                int port = 0;

                FileInfo info = new FileInfo(System.IO.Path.Combine(file.DirectoryPath, file.Filename));
                rpcParams = new Dictionary<string, object>();

                rpcParams.Add("fileLength", info.Length);
                rpcParams.Add("fileType", (int)externalFileInfo[file]);
                rpcParams.Add("fileName", info.Name);
                rpcParams.Add("md5Hash", VWConfigure.GetMd5HashFromFile(info.FullName));

                string response = this.rpcClient.Call("pushFile", rpcParams);

                RpcOutputParameters outputParameters = new RpcOutputParameters(response);

                if (!outputParameters.RpcWasCalled)
                {
                    throw new Exception("Rpc method was not properly called.");
                }

                if ((bool)outputParameters.OutputParameters["failed"])
                {

                    // A rejected file does not throw. Its status is stored in lastError, after any
                    // earlier error message. The port stays 0, so no transfer is started for it.
                    this.didRpcMethodFailed = true;
                    string vosErrorStr = string.Empty;
                    if (lastError.Code != VWErrorCode.NO_ERROR)
                    {
                        vosErrorStr = "\r\n" + (this.lastError.Code).ToString() + ": " + lastError.Message;
                    }
                    this.lastError = new VWError(VWErrorCode.VOS_ERROR,
                        (string)outputParameters.OutputParameters["status"] + vosErrorStr);
                }
                else
                {
                    port = (int)outputParameters.OutputParameters["dataPort"];
                }

                if (port != 0)
                {
                    doneEvents.Add(new System.Threading.ManualResetEvent(false));
                    // The stream opened here is handed to SendFileState and is not closed in this
                    // method. eventCount equals doneEvents.Count, so the index picks the event
                    // just added.
                    SendFileState state = new SendFileState(this.ipaddress, port, info.OpenRead(), doneEvents[eventCount]);
                    System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(state.SendData));
                    eventCount++;
                }
            }

            // Wait for all changes to get to the VOS.
            if (System.Threading.Thread.CurrentThread.GetApartmentState() == System.Threading.ApartmentState.STA && doneEvents.Count > 0)
            {
                // WaitHandle.WaitAll with more than one handle is not supported on an STA thread,
                // so there the events are awaited one at a time. Neither wait has a timeout, so a
                // transfer that never signals blocks this call.
                foreach (System.Threading.ManualResetEvent nextResetEvent in doneEvents)
                {
                    System.Threading.WaitHandle[] obj = new System.Threading.WaitHandle[1];
                    obj[0] = nextResetEvent;
                    System.Threading.WaitHandle.WaitAny(obj);
                }
            }
            else if (doneEvents.Count > 0)
            {
                // Off an STA thread, all transfers are awaited in a single call.
                System.Threading.WaitHandle.WaitAll(doneEvents.ToArray());
            }
            foreach (System.Threading.ManualResetEvent doneEvent in doneEvents)
            {
                doneEvent.Dispose();
            }
        }

        /// ------------------------------------------------------------------------------------
        /// <summary>
        /// Reads the configuration.
        /// </summary>
        /// ------------------------------------------------------------------------------------
        protected void ReadConfiguration()
        {
            Dictionary<string, object> rpcParams = new Dictionary<string, object>();
            string response = string.Empty;
            rpcParams.Add("type", string.Empty);
            response = this.rpcClient.Call("getConfiguration", rpcParams);
            RpcOutputParameters output = new RpcOutputParameters(response);

            if (!output.RpcWasCalled)
            {
                throw new Exception("Rpc method was not properly called.");
            }

            if ((bool)output.OutputParameters["failed"])
            {
                // SetConfiguration maps this flag to VOS_ERROR when the connection and version
                // checks pass.
                this.didRpcMethodFailed = true;
                throw new Exception((string)output.OutputParameters["status"]);
            }

            // Step 1, find the REGEDIT/registery file. We'll start at the
            // first line.
            string regHeader = "REGEDIT4";
            // The registry text starts after the REGEDIT4 header. If the header is absent, IndexOf
            // returns -1 and start becomes 7.
            int start = response.IndexOf(regHeader) + regHeader.Length;

            // Step 2, find where the registry data stops. Data will be embedded into
            // .NET string and the easiest thing to do is to look for the string "," which
            // s buffersize data starts.
            int stop = response.IndexOf("\",");

            // stop is the first \", in the whole reply. If it comes before start, Substring throws
            // ArgumentOutOfRangeException.
            string regData = response.Substring(start, (stop - start));

            // Since this is coming from the GUI, it's going to be in a .NET string and
            // we have to convert character values back to their original values.
            regData = regData.Replace("REGEDIT4", string.Empty);
            // This undoes the escaping applied in WriteConfiguration in one pass: a backslash and
            // the character after it become a newline for n, and that character otherwise.
            regData = Regex.Replace(regData, @"\\(.)", match => match.Groups[1].Value == "n" ? "\n" : match.Groups[1].Value, RegexOptions.Singleline);
            this.registry = new VWRegistry(regData);
        }

        /// ------------------------------------------------------------------------------------
        /// <summary>
        /// Validates the configuration for XSD validity.
        /// </summary>
        /// <param name="config">The config.</param>
        /// ------------------------------------------------------------------------------------
        protected void ValidateConfiguration(string config)
        {
            XmlDocument doc = new XmlDocument();
            // LoadXml rejects malformed text before the schema is applied. The document is then
            // re-read from its InnerXml for validation.
            doc.LoadXml(config);

            // Load schema from .RESX
            StringReader str = new StringReader(Resources.VWConfiguration);
            XmlReader schemaReader = XmlReader.Create(str);
            XmlSchema schema = XmlSchema.Read(schemaReader, null);

            // Clear temporary.
            schema.TargetNamespace = null;

            //Setup validation.
            XmlReaderSettings settings = new XmlReaderSettings();

            // With the target namespace cleared, the schema applies to elements that are in no
            // namespace.
            settings.Schemas.Add(schema);
            settings.ValidationType = ValidationType.Schema;

            // No ValidationEventHandler is set, so the first schema error throws an
            // XmlSchemaValidationException out of Read. Reading through the whole document is what
            // performs the check.
            XmlReader vReader = XmlReader.Create(new StringReader(doc.InnerXml), settings);

            // Read validity.
            while (vReader.Read()) ;
        }
        #endregion

        #region Utility

        /// ------------------------------------------------------------------------------------
        /// <summary>
        /// Computes the md5 hash of the supplied string.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <returns>Returns the new hashcode for the configuration we've just sent.</returns>
        /// ------------------------------------------------------------------------------------
        private string GetMd5Hash(string input)
        {
            // Create a new instance of the MD5CryptoServiceProvider object.
            MD5CryptoServiceProvider md5Hasher = new MD5CryptoServiceProvider();

            // Convert the input string to a byte array and compute the hash.
            byte[] hashBytes = md5Hasher.ComputeHash(System.Text.Encoding.Default.GetBytes(input));

            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            StringBuilder sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            for (int i = 0; i < hashBytes.Length; i++)
            {
                // Encoding.Default is the machine's ANSI code page, so non-ASCII text can hash
                // differently on machines with different code pages. The output has the same
                // 32-digit lowercase format as GetMd5HashFromFile.
                sBuilder.Append(hashBytes[i].ToString("x2"));
            }

            // Return the hexadecimal string.
            return sBuilder.ToString();
        }

        /// ------------------------------------------------------------------------------------
        /// <summary>
        /// Helper function to GetData will perform a reading of supplied data.
        /// </summary>
        /// <param name="innode">The innode.</param>
        /// <returns>This is the output data from GetConfiguration</returns>
        /// ------------------------------------------------------------------------------------
        private string GetData(XmlNode innode)
        {
            string output;
            output = innode.InnerText.Trim().Replace(" ", string.Empty).Replace("\n", string.Empty).Replace("0.0.0.0", string.Empty);
            foreach (XmlNode node in innode.ChildNodes)
            {
                output = output + this.GetData(node);
            }
            return output;
        }

        /// ------------------------------------------------------------------------------------
        /// <summary>
        /// Calculates if the version of the dll is too high (newer) to be valid.
        /// </summary>
        /// <param name="version1">The version1.</param>
        /// <param name="version2">The version2.</param>
        /// ------------------------------------------------------------------------------------
        private void CompareVersions(string version1, string version2)
        {
            this.isVersionCorrect = true;
            // Both strings need at least four dot-separated numeric fields. Otherwise indexing or
            // int.Parse throws while isVersionCorrect is still true, and callers then do not
            // report INCORRECT_VERSION.
            string[] versionOneArray = version1.Split('.');
            string[] versionTwoArray = version2.Split('.');
            int i;

            if (int.Parse(versionTwoArray[3]) != 0 && int.Parse(versionOneArray[3]) != 0)
            {
                // The first field that differs decides; a zero field is not compared.
                for (i = 0; i < 4; i++)
                {
                    if (int.Parse(versionOneArray[i]) != 0 && int.Parse(versionTwoArray[i]) != 0 && int.Parse(versionOneArray[i]) < int.Parse(versionTwoArray[i]))
                    {
                        this.isVersionCorrect = false;
                        throw new Exception("[RalroLinTranslator] Version of the VOS is newer than this tool.");
                    }
                    else if (int.Parse(versionOneArray[i]) != 0 && int.Parse(versionTwoArray[i]) != 0 && int.Parse(versionOneArray[i]) > int.Parse(versionTwoArray[i]))
                    {
                        break;
                    }
                }
            }
        }

        /// ------------------------------------------------------------------------------------
        /// <summary>
        /// Sets the network configuration.
        /// </summary>
        /// <returns>True if success.</returns>
        /// ------------------------------------------------------------------------------------
        private bool SetNetworkConfiguration()
        {
            string desiredAddress = string.Empty;
            string desiredNetmask = string.Empty;
            string desiredGateway = string.Empty;
            string desiredDnsServers = string.Empty;
            string broadcast = string.Empty;
            string adapterName = string.Empty;
            string hostName = string.Empty;
            bool desiredDHCPEnabled = false;
            bool success = true;
            string gateway = string.Empty;
            string address = string.Empty;
            string netmask = string.Empty;
            bool dhcpEnabled = false;
            string dnsSearchPath = string.Empty;
            string dnsServers = string.Empty;
            RpcClient client = new RpcClient();
            try
            {
                if (this.registry != null)
                {

                    // The registry holds the desired adapter settings from the XML. Keys missing
                    // from it stay as empty strings, and DHCP stays false.
                    VWRegistryNode node = this.registry.Root.FindSubNode("HKEY_LOCAL_MACHINE\\SOFTWARE\\CaldaRo\\Surveillance Services");
                    if (node.SubKeys.ContainsKey("Address"))
                    {
                        desiredAddress = node.SubKeys["Address"].KeyValueStr;
                    }
                    if (node.SubKeys.ContainsKey("Netmask"))
                    {
                        desiredNetmask = node.SubKeys["Netmask"].KeyValueStr;
                    }
                    if (node.SubKeys.ContainsKey("DefaultGateway"))
                    {
                        desiredGateway = node.SubKeys["DefaultGateway"].KeyValueStr;
                    }

                    // Dhcp enabled is a bool, so there is no "Empty code in this.registry that checks for empty and
                    // sets it to false. Fine since we need to get the actual value to find out if it is set to dhcp
                    // on the VOS or not
                    if (node.SubKeys.ContainsKey("DHCPEnabled"))
                    {
                        // Only "True" or "False" (in any case) parse. Other text throws, and the
                        // method returns false. GetNetworkConfiguration writes this key with
                        // bool.ToString.
                        desiredDHCPEnabled = bool.Parse(node.SubKeys["DHCPEnabled"].KeyValueStr);
                    }
                    if (node.SubKeys.ContainsKey("DnsServers"))
                    {
                        desiredDnsServers = node.SubKeys["DnsServers"].KeyValueStr;
                    }



                }
                bool connect = true;
                if (this.tunnelPort > 0)
                {
                    connect = client.Connect(this.ipaddress, this.tunnelPort, this.timeout);

                    if (connect)
                    {
                        Dictionary<string, object> args = new Dictionary<string, object>();
                        args.Add("servicePort", 4001);

                        client.Call("redirect", args);
                    }
                }
                else
                {
                    connect = client.Connect(this.ipaddress, 4001, this.timeout);
                }
                if (connect)
                {
                    string response = client.Call("getNetworkAdapterInfos");
                    RpcOutputParameters outputParameters = new RpcOutputParameters(response);

                    int adapterIndex = -1;
                    if (outputParameters.RpcWasCalled)
                    {
                        int count = (int)outputParameters.OutputParameters["networkAdapterCount"];
                        for (int i = 0; i < count; i++)
                        {
                            string ipAddress = (string)outputParameters.OutputParameters["ipAddress[" + i.ToString() + "]"];

                            // The adapter is chosen by matching its address with the one given to
                            // Connect. If none matches, nothing is sent and the method returns
                            // false.
                            if (ipAddress.Trim().CompareTo(this.ipaddress.Trim()) == 0)
                            {
                                adapterIndex = i;
                                break;
                            }
                        }
                        if (adapterIndex >= 0)
                        {
                            adapterName = (string)outputParameters.OutputParameters["name[" + adapterIndex + "]"];
                            broadcast = (string)outputParameters.OutputParameters["broadcast[" + adapterIndex + "]"];
                            dnsSearchPath = (string)outputParameters.OutputParameters["dnsSearchPath[" + adapterIndex + "]"];
                            // Commas in the host name are sent as semicolons.
                            hostName = ((string)outputParameters.OutputParameters["hostName[" + adapterIndex + "]"]).Replace(',', ';');
                            address = (string)outputParameters.OutputParameters["ipAddress[" + adapterIndex + "]"];
                            netmask = (string)outputParameters.OutputParameters["subnetMask[" + adapterIndex + "]"];
                            // Here only -1 counts as DHCP enabled, while GetNetworkConfiguration
                            // treats any nonzero value as enabled.
                            dhcpEnabled = (int)outputParameters.OutputParameters["dhcpEnable[" + adapterIndex + "]"] == -1;
                            gateway = (string)outputParameters.OutputParameters["gateway[" + adapterIndex + "]"];
                            dnsServers = (string)outputParameters.OutputParameters["dnsServers[" + adapterIndex + "]"];
                        }
                        else
                        {
                            success = false;
                        }
                    }
                    else
                    {
                        success = false;
                    }

                    if (success)
                    {
                        // Nothing is sent when both the server and the desired settings use DHCP.
                        if (!desiredDHCPEnabled || !dhcpEnabled)
                        {
                            // This is needed so that we do not get our autorestart function messing around, returning an error.
                            if ((dhcpEnabled != desiredDHCPEnabled) || (address != desiredAddress) || (netmask != desiredNetmask) || (gateway != desiredGateway) || (desiredDnsServers != dnsServers))
                            {
                                Dictionary<string, object> args = new Dictionary<string, object>();
                                // The adapter name, host name, search path and broadcast come from
                                // the server. The addressing fields come from the registry.
                                args.Add("adapterName", adapterName);
                                args.Add("hostName", hostName);
                                args.Add("dnsServers", desiredDnsServers);
                                args.Add("dnsSearchPath", dnsSearchPath);
                                args.Add("ipAddress", desiredAddress);
                                args.Add("netMask", desiredNetmask);
                                args.Add("gateway", desiredGateway);
                                args.Add("broadcast", broadcast);
                                // DHCP goes out as 1 or 0.
                                args.Add("dhcpEnable", (desiredDHCPEnabled ? 1 : 0));

                                response = client.Call("setNetworkConfig", args);
                                // Any reply not starting with OK counts as failure. The method
                                // returns false, but nothing throws.
                                if (!response.StartsWith("OK"))
                                {
                                    success = false;
                                }
                            }
                            else
                            {
                                success = false;
                            }
                        }
                        else
                        {
                            success = false;
                        }


                    }
                }
            }
            catch (Exception)
            {
                success = false;
            }
            finally
            {
                client.Disconnect();
            }
            // False also covers the cases where nothing needed changing, so a caller cannot tell
            // those apart from an error.
            return success;
        }

        /// ------------------------------------------------------------------------------------
        /// <summary>
        /// Gets the network configuration.
        /// </summary>
        /// <returns>True if success.</returns>
        /// ------------------------------------------------------------------------------------
        private bool GetNetworkConfiguration()
        {
            bool success = true;
            string address = string.Empty;
            string netmask = string.Empty;
            string gateway = string.Empty;
            bool dhcpEnabled = false;
            string dnsServers = string.Empty;
            RpcClient client = new RpcClient();
            try
            {
                // This needs the registry from ReadConfiguration. The server's actual adapter
                // values overwrite the registry keys, so the XML shows what the server runs.
                if (this.registry != null)
                {
                    VWRegistryNode node = this.registry.Root.FindSubNode("HKEY_LOCAL_MACHINE\\SOFTWARE\\CaldaRo\\Surveillance Services");
                    if (node.SubKeys.ContainsKey("Address"))
                    {
                        address = node.SubKeys["Address"].KeyValueStr;
                    }
                    bool connect = true;
                    if (this.tunnelPort > 0)
                    {
                        connect = client.Connect(this.ipaddress, this.tunnelPort, this.timeout);

                        if (connect)
                        {
                            Dictionary<string, object> args = new Dictionary<string, object>();
                            args.Add("servicePort", 4001);

                            client.Call("redirect", args);
                        }
                    }
                    else
                    {
                        connect = client.Connect(this.ipaddress, 4001, this.timeout);
                    }
                    if (connect)
                    {
                        string response = client.Call("getNetworkAdapterInfos");
                        RpcOutputParameters outputParameters = new RpcOutputParameters(response);

                        if (outputParameters.RpcWasCalled)
                        {
                            int count = (int)outputParameters.OutputParameters["networkAdapterCount"];
                            int adapterIndex = -1;
                            for (int i = 0; i < count; i++)
                            {
                                string ipAddress = (string)outputParameters.OutputParameters["ipAddress[" + i.ToString() + "]"];

                                if (ipAddress.Trim().CompareTo(this.ipaddress.Trim()) == 0)
                                {
                                    adapterIndex = i;
                                    break;
                                }
                            }
                            if (adapterIndex >= 0)
                            {
                                netmask = (string)outputParameters.OutputParameters["subnetMask[" + adapterIndex + "]"];
                                gateway = (string)outputParameters.OutputParameters["gateway[" + adapterIndex + "]"];
                                dhcpEnabled = (int)outputParameters.OutputParameters["dhcpEnable[" + adapterIndex + "]"] != 0;
                                dnsServers = (string)outputParameters.OutputParameters["dnsServers[" + adapterIndex + "]"];

                            }
                            else
                            {
                                success = false;
                            }

                            // The keys are written even when no adapter matched, then with empty
                            // strings and DHCPEnabled False. Address is always set to the address
                            // given to Connect, not read from the adapter.
                            if (node.SubKeys.ContainsKey("Address"))
                            {
                                node.SubKeys["Address"].SetValue(this.ipaddress);
                            }
                            else
                            {
                                node.AddSubKey("Address", this.ipaddress);
                            }
                            if (node.SubKeys.ContainsKey("Netmask"))
                            {
                                node.SubKeys["Netmask"].SetValue(netmask);
                            }
                            else
                            {
                                node.AddSubKey("Netmask", netmask);
                            }
                            if (node.SubKeys.ContainsKey("DefaultGateway"))
                            {
                                node.SubKeys["DefaultGateway"].SetValue(gateway);
                            }
                            else
                            {
                                node.AddSubKey("DefaultGateway", gateway);
                            }
                            if (node.SubKeys.ContainsKey("DHCPEnabled"))
                            {
                                // This is stored as True or False text, which
                                // SetNetworkConfiguration reads back with bool.Parse.
                                node.SubKeys["DHCPEnabled"].SetValue(dhcpEnabled.ToString());
                            }
                            else
                            {
                                node.AddSubKey("DHCPEnabled", dhcpEnabled.ToString());
                            }
                            if (node.SubKeys.ContainsKey("DnsServers"))
                            {
                                node.SubKeys["DnsServers"].SetValue(dnsServers);
                            }
                            else
                            {
                                node.AddSubKey("DnsServers", dnsServers);
                            }

                        }
                    }
                    else
                    {
                        success = false;
                    }
                }
                else
                {
                    success = false;
                }
            }
            catch (Exception)
            {
                success = false;
            }
            finally
            {
                client.Disconnect();
            }

            return success;
        }

        /// ------------------------------------------------------------------------------------
        /// <summary>
        /// Handles the LinkDown event of the rpcClient control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="args">The <see cref="EventArgs"/> instance containing the event data.</param>
        /// ------------------------------------------------------------------------------------
        private void RpcClient_LinkDown(object sender, EventArgs args)
        {
            // isConnected is cleared before the event is raised, so handlers see IsConnected as
            // false.
            isConnected = false;
            if (LinkDown != null)
            {
                LinkDown(this, args);
            }
        }

        private bool disposed;

        [Conditional("DEBUG")]
        private void RestartingDebugInfo(string debugMessage)
        {
            RestartedManagers.Add(debugMessage);
        }

        #endregion
    }
}
