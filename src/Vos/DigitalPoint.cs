namespace UltraViewEVP.Vos
{
    using System;
    using UltraViewEVP.Configuration.Registry;

    /// <summary>
    /// A digital input or output of the device; ordered by Name.
    /// </summary>
    public abstract class DigitalPoint : ConfigurationItem, IComparable<DigitalPoint>
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the contact is open at rest.
        /// </summary>
        public bool NormallyOpen { get; set; }

        /// <summary>
        /// Gets the values that two equal points share.
        /// </summary>
        protected override object[] EqualityValues
        {
            get
            {
                return new object[] { this.Name, this.NormallyOpen };
            }
        }

        /// <summary>
        /// Compares the names of two points.
        /// </summary>
        /// <param name="other">The other point.</param>
        /// <returns>The order of the names.</returns>
        public int CompareTo(DigitalPoint other)
        {
            return string.CompareOrdinal(this.Name, other.Name);
        }

        /// <summary>
        /// Writes the name and state at rest.
        /// </summary>
        /// <param name="node">The point's node.</param>
        internal override void WriteRegistry(VWRegistryNode node)
        {
            WriteString(node, "Name", this.Name);
            node.AddSubKey("NormallyOpen", this.NormallyOpen ? 1 : 0);
        }

        /// <summary>
        /// Reads the name and state at rest.
        /// </summary>
        /// <param name="node">The point's node.</param>
        internal override void ReadRegistry(VWRegistryNode node)
        {
            this.Name = ReadString(node, "Name");
            this.NormallyOpen = ReadInt(node, "NormallyOpen") != 0;
        }
    }
}
