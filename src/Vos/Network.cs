namespace UltraViewEVP.Vos
{
    using System;
    using UltraViewEVP.Configuration.Registry;

    /// <summary>
    /// Network settings of the device.
    /// </summary>
    public class Network : ConfigurationItem
    {
        /// <summary>
        /// Gets or sets the IP address.
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// Gets or sets the subnet mask.
        /// </summary>
        public string Netmask { get; set; }

        /// <summary>
        /// Gets or sets the default gateway.
        /// </summary>
        public string DefaultGateway { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the address comes from DHCP.
        /// </summary>
        public bool DHCPEnabled { get; set; }

        /// <summary>
        /// Gets or sets the DNS servers.
        /// </summary>
        public string DnsServers { get; set; }

        /// <summary>
        /// Gets or sets the largest RTP packet, in bytes.
        /// </summary>
        public int MTUSize { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether UDP packets may be fragmented.
        /// </summary>
        public bool IpFragmentationEnabled { get; set; }

        /// <summary>
        /// Gets the values that two equal settings share.
        /// </summary>
        protected override object[] EqualityValues
        {
            get
            {
                return new object[] { this.Address, this.Netmask, this.DefaultGateway, this.DHCPEnabled, this.DnsServers, this.MTUSize, this.IpFragmentationEnabled };
            }
        }

        /// <summary>
        /// Writes the adapter keys into "Surveillance Services", the MTU into its RTSP Manager
        /// and the fragmentation flag into its Storage Access Manager.
        /// </summary>
        /// <param name="node">The "Surveillance Services" node.</param>
        internal override void WriteRegistry(VWRegistryNode node)
        {
            WriteString(node, "Address", this.Address);
            WriteString(node, "Netmask", this.Netmask);
            WriteString(node, "DefaultGateway", this.DefaultGateway);
            node.AddSubKey("DHCPEnabled", this.DHCPEnabled.ToString());
            WriteString(node, "DnsServers", this.DnsServers);
            node.AddSubNode("RTSP Manager").AddSubKey("RtpMtu", this.MTUSize);
            node.AddSubNode("Storage Access Manager").AddSubKey("UdpIpFragmentation", this.IpFragmentationEnabled ? 1 : 0);
        }

        /// <summary>
        /// Reads the settings from the nodes WriteRegistry writes.
        /// </summary>
        /// <param name="node">The "Surveillance Services" node.</param>
        internal override void ReadRegistry(VWRegistryNode node)
        {
            this.Address = ReadString(node, "Address");
            this.Netmask = ReadString(node, "Netmask");
            this.DefaultGateway = ReadString(node, "DefaultGateway");
            this.DHCPEnabled = string.Equals(ReadString(node, "DHCPEnabled"), bool.TrueString, StringComparison.OrdinalIgnoreCase);
            this.DnsServers = ReadString(node, "DnsServers");
            VWRegistryNode manager;
            if (node.SubNodes.TryGetValue("RTSP Manager", out manager))
            {
                this.MTUSize = ReadInt(manager, "RtpMtu");
            }

            if (node.SubNodes.TryGetValue("Storage Access Manager", out manager))
            {
                this.IpFragmentationEnabled = ReadInt(manager, "UdpIpFragmentation") != 0;
            }
        }
    }
}
