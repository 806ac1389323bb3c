/*
 * Turns an XML configuration string into a virtual registry tree. The string constructor loads and
 * holds the XML document, and GetConfiguration rebuilds the registry from it on each call. The
 * build has four steps: it deserializes the XML into a VwConfiguration, lets that object write its
 * own keys, adds fixed service nodes and defaults, and adds log settings for some device models.
 * While building, it also records which external files the video processors refer to, and FileList
 * exposes that record.
 */
namespace UltraViewEVP.Configuration
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Xml;
    using System.Xml.Serialization;
    using UltraViewEVP.Configuration.Registry;
    using UltraViewEVP.Vos;

    /// <summary>
    /// Generate registry from XMl strings.
    /// Main node is [HKEY_LOCAL_MACHINE\SOFTWARE\CaldaRo]
    /// All sub nodes will be translated to the registry relative to the main node.
    /// </summary>
    public class Xml2Reg
    {
        /// <summary>
        /// Main registry node.
        /// </summary>
        private const string MainRegistryNode = @"[HKEY_LOCAL_MACHINE\SOFTWARE\CaldaRo]";

        /// <summary>
        /// Virtual Registry.
        /// </summary>
        private VWRegistry registry;

        /// <summary>
        /// Xml configuration.
        /// </summary>
        private XmlDocument xmlConfiguration;

        /// <summary>
        /// File list and types.
        /// </summary>
        private Dictionary<ExternalFile, RequiredFileType> externalFileInfo;

        /// <summary>
        /// Virtual surveillance.
        /// </summary>
        private VwConfiguration configuration;

        /// <summary>
        /// Initializes a new instance of the Xml2Reg class.
        /// </summary>
        public Xml2Reg()
        {
            this.registry = new VWRegistry(string.Empty);
        }

        /// <summary>
        /// Initializes a new instance of the Xml2Reg class.
        /// </summary>
        /// <param name="data">Data.</param>
        public Xml2Reg(string data)
        {
            this.xmlConfiguration = new XmlDocument();
            // Turning off the resolver stops the document from fetching external DTDs or entities
            // while the string is parsed.
            this.xmlConfiguration.XmlResolver = null;
            this.xmlConfiguration.LoadXml(data);
        }

        /// <summary>
        /// Gets a list of files that have to be included to the tarball.
        /// </summary>
        public Dictionary<ExternalFile, RequiredFileType> FileList
        {
            get 
            {
                // Stays null until GetConfiguration has run with a configuration whose FileList is
                // not empty.
                return this.externalFileInfo;
            }
        }

        /// <summary>
        /// Build a registry.
        /// </summary>
        /// <returns>A registry.</returns>
        public VWRegistry GetConfiguration()
        {
            this.BuildRegistryConfiguration();
            return this.registry;
        }

        /// <summary>
        /// Build a registry.
        /// Item added:
        ///  Surveillance Services
        ///   RTSP Manager
        ///   Video Equipment Manager
        ///   Audio Sources
        ///   Storage Access Manager
        ///   Required Files.
        /// </summary>
        private void BuildRegistryConfiguration()
        {
            // Each build starts from a new tree rooted at the main node and replaces any registry
            // made earlier, so repeated calls do not pile up nodes.
            this.registry = new VWRegistry(MainRegistryNode);

            try
            {
                // Unserialize the xml, so we can work easily on the configuration object.
                XmlSerializer serializer = new XmlSerializer(typeof(VwConfiguration));
                // Reads back the document held by the string constructor, so the XML is parsed a
                // second time here rather than reused as a DOM.
                XmlTextReader textReader = new XmlTextReader(new StringReader(this.xmlConfiguration.OuterXml));
                textReader.XmlResolver = null;
                this.configuration = (VwConfiguration)serializer.Deserialize(textReader);
                // Stamps the configuration with the version of the assembly that contains this
                // class, before anything is written to the registry.
                this.configuration.ConfigurationToolVersion = Assembly.GetAssembly(this.GetType()).GetName().Version.ToString();
                this.configuration.RebuildHierarchy();
                textReader.Close();

                // Later steps index SubNodes["Surveillance Services"] directly, so they rely on
                // this call having created that node under the root.
                this.configuration.SerializeRegistry(this.registry.Root);

                // External file management.
                if (this.configuration.FileList.Count > 0)
                {
                    this.externalFileInfo = new Dictionary<ExternalFile, RequiredFileType>();
                    // Only the primary stream of each video input is searched for file references.
                    foreach (VideoInput item in this.configuration.VideoInputs)
                    {
                        if (item.PrimaryStream.VideoProcessors.Count > 0)
                        {
                            foreach (VideoProcessor videoProcessor in item.PrimaryStream.VideoProcessors)
                            {
                                string fileNameConfigurationFile = string.Empty;
                                string fileNamePluginFile = string.Empty;
                                // When a processor has no configuration or plug-in, the matching
                                // name stays empty, so only a file entry whose Filename is empty
                                // could match it.
                                if (videoProcessor.ProcessingConfiguration != null)
                                {
                                    fileNameConfigurationFile = videoProcessor.ProcessingConfiguration.FileName;
                                }

                                if (videoProcessor.ProcessingPlugIn != null)
                                {
                                    fileNamePluginFile = videoProcessor.ProcessingPlugIn.FileName;
                                }

                                foreach (ExternalFile fileItem in this.configuration.FileList)
                                {
                                    // The configuration-file test runs first and ContainsKey keeps
                                    // the first classification. A file named by two processors is
                                    // added once, and a name that is both a configuration and a
                                    // plug-in is recorded as ProcessingConfiguration.
                                    if (fileItem.Filename == fileNameConfigurationFile && !this.externalFileInfo.ContainsKey(fileItem))
                                    {
                                        this.externalFileInfo.Add(fileItem, RequiredFileType.ProcessingConfiguration);
                                    }
                                    else if (fileItem.Filename == fileNamePluginFile && !this.externalFileInfo.ContainsKey(fileItem))
                                    {
                                        this.externalFileInfo.Add(fileItem, RequiredFileType.ProcessingPlugIn);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only failures inside the try get this prefix; errors in the steps below pass up
                // unwrapped.
                throw new Exception("[Xml2Reg] Building XML configuration", ex);
            }

            // Video Equipment Manager and Audio Sources are created empty. RTSP Manager is filled
            // between them by BuildRegistryRtspManager.
            this.registry.Root.SubNodes["Surveillance Services"].AddSubNode("Video Equipment Manager");
            this.BuildRegistryRtspManager();

            this.registry.Root.SubNodes["Surveillance Services"].AddSubNode("Audio Sources");
            //// Registry creation, keep 2 sub-indents levels max.
            VWRegistryNode storageAccessNode = this.registry.Root.SubNodes["Surveillance Services"].AddSubNode("Storage Access Manager");
            storageAccessNode.AddSubKey("TcpPort", 11001);
            storageAccessNode.AddSubKey("TcpFirstPort", 15001);
            storageAccessNode.AddSubKey("TcpLastPort", 65535);
            storageAccessNode.AddSubKey("UdpEnable", 1);
            storageAccessNode.AddSubKey("UdpSourcePort", 0);
            storageAccessNode.AddSubKey("UdpInterface", 0);
            storageAccessNode.AddSubKey("UdpPrecedence", 0);
            storageAccessNode.AddSubKey("DebugFlags", 0);
            storageAccessNode.AddSubKey("MaxAlarmLogSize", 5000);
            storageAccessNode.AddSubKey("OverwriteAlarmsIfNecessary", 1);
            // GetValueOf returns an empty string for a missing node, and bool.Parse rejects that,
            // so the XML must hold IpFragmentationEnabled. For example, "True" gives
            // UdpIpFragmentation 1.
            bool ipFragmentation = bool.Parse(this.GetValueOf(this.xmlConfiguration.SelectSingleNode("//CaldaRoConfiguration/Device/Network/IpFragmentationEnabled")));
            storageAccessNode.AddSubKey("UdpIpFragmentation", ipFragmentation ? 1 : 0); 

            storageAccessNode.AddSubKey("MaxVideoPlaybacks", 20);

            VWRegistryNode requiredFilesNode = this.registry.Root.SubNodes["Surveillance Services"].AddSubNode("Required Files");
            // Required Files gets only an empty PluginsConfig subnode; the files gathered above
            // are exposed through FileList, not written here.
            requiredFilesNode.AddSubNode("PluginsConfig");

            // Runs last. Its Log node is a sibling of Surveillance Services under the root, not a
            // child of it.
            this.BuildLogsSettings();

        }

        /// <summary>
        /// Build the log settings regarding the device model.
        /// </summary>
        private void BuildLogsSettings()
        {
            XmlNode node = this.xmlConfiguration.SelectSingleNode("//CaldaRoConfiguration/Device/General/Model");
            // Takes the first child's text and trims it, so surrounding whitespace does not affect
            // the exact, case-sensitive comparison below.
            string modelDevice = node.ChildNodes[0].InnerText.Trim();

            // Only these two model names get a Log node; any other model leaves the registry
            // without one.
            if (modelDevice.Equals("ORCHID") || modelDevice.Equals("DISCOVERY 1205 D"))
            {
                this.registry.Root.AddSubNode("Log");
                XmlNode generalNode = this.xmlConfiguration.SelectSingleNode("//CaldaRoConfiguration/Device");

                VWRegistryNode nodeLog = this.registry.Root.SubNodes["Log"].AddSubNode("LOGS");

                nodeLog.AddSubKey("EnableLevelCritical", 1);
                nodeLog.AddSubKey("EnableLevelDebug", 0);
                nodeLog.AddSubKey("EnableLevelError", 1);
                nodeLog.AddSubKey("EnableLevelException", 1);
                nodeLog.AddSubKey("EnableLevelInfo", 0);
                nodeLog.AddSubKey("EnableLevelTrace", 0);
                nodeLog.AddSubKey("EnableLevelWarning", 0);
                nodeLog.AddSubKey("FilterExclude", string.Empty);
                nodeLog.AddSubKey("FilterInclude", "*");
                nodeLog.AddSubKey("Format", "%w [%d] %t: %m");
                // HostId is the device's General/Name text, or empty when that element is absent
                // or has no children.
                nodeLog.AddSubKey("HostId", GetValueOf(generalNode.SelectSingleNode("General/Name")));
                nodeLog.AddSubKey("LogDirectory", "C:\\Logs");
                nodeLog.AddSubKey("LogType", "FILE");
                nodeLog.AddSubKey("MaxLogDirSize", 500);
                nodeLog.AddSubKey("MaxLogFileSize", 1024);
            }
        }

        /// <summary>
        /// Creates registry node regarding the configuration.
        /// </summary>
        private void BuildRegistryRtspManager()
        {
            try
            {
                VWRegistryNode registryNode = this.registry.Root.SubNodes["Surveillance Services"].AddSubNode("RTSP Manager");
                
                // Most RTSP values are default strings from VWRegistry parsed to integers; a
                // default that is not numeric raises an error, which is wrapped below.
                registryNode.AddSubKey("NetworkInterface", int.Parse(VWRegistry.GetDefault(VWRegistry.Section.RTSPManager, "NetworkInterface")));
                registryNode.AddSubKey("TcpPort", int.Parse(VWRegistry.GetDefault(VWRegistry.Section.RTSPManager, "TcpPort")));
                // Only the MTU comes from the XML. It is parsed with the invariant culture, so the
                // digits read the same on any machine locale.
                registryNode.AddSubKey("RtpMtu", int.Parse(this.xmlConfiguration.SelectSingleNode("//CaldaRoConfiguration/Device/Network/MTUSize").ChildNodes[0].InnerText, CultureInfo.InvariantCulture));
                registryNode.AddSubKey("RtpPortMin", int.Parse(VWRegistry.GetDefault(VWRegistry.Section.RTSPManager, "RtpPortMin")));
                registryNode.AddSubKey("RtpPortMax", int.Parse(VWRegistry.GetDefault(VWRegistry.Section.RTSPManager, "RtpPortMax")));
                registryNode.AddSubKey("SessionTimeout", int.Parse(VWRegistry.GetDefault(VWRegistry.Section.RTSPManager, "SessionTimeout")));
                // SessionAuth is stored as a string, not parsed like the other values.
                registryNode.AddSubKey("SessionAuth", VWRegistry.GetDefault(VWRegistry.Section.RTSPManager, "SessionAuth"));
                // DebugFlags takes its default from the VideoEquipmentManager section, not the
                // RTSPManager section used above.
                registryNode.AddSubKey("DebugFlags", int.Parse(VWRegistry.GetDefault(VWRegistry.Section.VideoEquipmentManager, "DebugFlags")));
            }
            catch (Exception ex)
            {
                throw new Exception("[Xml2Reg] Generation of RTSP manager", ex);
            }
        }

        /// <summary>
        /// Get the value at the node.
        /// </summary>
        /// <param name="node">Node.</param>
        /// <returns>Value at the Node.</returns>
        private string GetValueOf(XmlNode node)
        {
            string result = string.Empty;
            
            // Returns the text of the first child only, and an empty string when the node is null
            // or has no children.
            if (node != null && node.ChildNodes.Count > 0)
            {
                result = node.ChildNodes[0].InnerText;
            }

            return result;
        }
    }
}
