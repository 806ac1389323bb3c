namespace UltraViewEVP.Vos
{
    using System;
    using UltraViewEVP.Configuration.Registry;

    /// <summary>
    /// A storage of the disk space, or a camera's share of one; ordered by StorageId.
    /// </summary>
    public class Storage : ConfigurationItem, IComparable<Storage>
    {
        /// <summary>
        /// Gets or sets the storage's identifier.
        /// </summary>
        public string StorageId { get; set; }

        /// <summary>
        /// Gets or sets the size, in megabytes.
        /// </summary>
        public int Size { get; set; }

        /// <summary>
        /// Gets the values that two equal storages share.
        /// </summary>
        protected override object[] EqualityValues
        {
            get
            {
                return new object[] { this.StorageId, this.Size };
            }
        }

        /// <summary>
        /// Compares the identifiers of two storages.
        /// </summary>
        /// <param name="other">The other storage.</param>
        /// <returns>The order of the identifiers.</returns>
        public int CompareTo(Storage other)
        {
            return string.CompareOrdinal(this.StorageId, other.StorageId);
        }

        /// <summary>
        /// Writes the identifier and size.
        /// </summary>
        /// <param name="node">The storage's node.</param>
        internal override void WriteRegistry(VWRegistryNode node)
        {
            WriteString(node, "StorageId", this.StorageId);
            node.AddSubKey("Size", this.Size);
        }

        /// <summary>
        /// Reads the identifier and size.
        /// </summary>
        /// <param name="node">The storage's node.</param>
        internal override void ReadRegistry(VWRegistryNode node)
        {
            this.StorageId = ReadString(node, "StorageId");
            this.Size = ReadInt(node, "Size");
        }
    }
}
