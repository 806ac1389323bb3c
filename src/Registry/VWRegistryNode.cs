namespace UltraViewEVP.Configuration.Registry
{
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// A registry node: its keys and the nodes below it, each by short name in insertion order.
    /// </summary>
    public class VWRegistryNode
    {
        /// <summary>
        /// Nodes below this one.
        /// </summary>
        private OrderedDictionary<string, VWRegistryNode> subNodes = new OrderedDictionary<string, VWRegistryNode>();

        /// <summary>
        /// Keys of this node.
        /// </summary>
        private OrderedDictionary<string, VWRegistryKey> subKeys = new OrderedDictionary<string, VWRegistryKey>();

        /// <summary>
        /// Initializes a new instance of the VWRegistryNode class.
        /// </summary>
        /// <param name="fullPath">Full path of the node.</param>
        internal VWRegistryNode(string fullPath)
        {
            this.FullPath = fullPath;
        }

        /// <summary>
        /// Gets the nodes below this one, by short name.
        /// </summary>
        public OrderedDictionary<string, VWRegistryNode> SubNodes
        {
            get
            {
                return this.subNodes;
            }
        }

        /// <summary>
        /// Gets the keys of this node, by name.
        /// </summary>
        public OrderedDictionary<string, VWRegistryKey> SubKeys
        {
            get
            {
                return this.subKeys;
            }
        }

        /// <summary>
        /// Gets the full path of the node.
        /// </summary>
        internal string FullPath { get; private set; }

        /// <summary>
        /// Adds a node below this one, or gives the one already there under that name.
        /// </summary>
        /// <param name="name">Short name of the node.</param>
        /// <returns>The node.</returns>
        public VWRegistryNode AddSubNode(string name)
        {
            VWRegistryNode node;
            if (!this.subNodes.TryGetValue(name, out node))
            {
                node = new VWRegistryNode(this.FullPath + @"\" + name);
                this.subNodes.Add(name, node);
            }

            return node;
        }

        /// <summary>
        /// Adds a dword key, or replaces the value of the key already there.
        /// </summary>
        /// <param name="name">Key name.</param>
        /// <param name="value">Value.</param>
        public void AddSubKey(string name, int value)
        {
            this.subKeys[name] = new VWRegistryKey(name, value);
        }

        /// <summary>
        /// Adds a text key, or replaces the value of the key already there.
        /// </summary>
        /// <param name="name">Key name.</param>
        /// <param name="value">Value.</param>
        public void AddSubKey(string name, string value)
        {
            this.subKeys[name] = new VWRegistryKey(name, value);
        }

        /// <summary>
        /// Finds this node or a node below it by its full path.
        /// </summary>
        /// <param name="fullPath">Full path of the node.</param>
        /// <returns>The node, or null when there is none.</returns>
        public VWRegistryNode FindSubNode(string fullPath)
        {
            if (fullPath == this.FullPath)
            {
                return this;
            }

            if (!fullPath.StartsWith(this.FullPath + @"\"))
            {
                return null;
            }

            string name = fullPath.Substring(this.FullPath.Length + 1).Split('\\')[0];
            VWRegistryNode node;
            return this.subNodes.TryGetValue(name, out node) ? node.FindSubNode(fullPath) : null;
        }

        /// <summary>
        /// Gives the registry text of this node and of every node below it.
        /// </summary>
        /// <returns>Registry text.</returns>
        public override string ToString()
        {
            StringBuilder text = new StringBuilder();
            text.Append('[').Append(this.FullPath).Append("]\n");
            foreach (VWRegistryKey key in this.subKeys.Values)
            {
                text.Append(key.ToString()).Append('\n');
            }

            text.Append('\n');
            foreach (VWRegistryNode node in this.subNodes.Values)
            {
                text.Append(node.ToString());
            }

            return text.ToString();
        }
    }
}
