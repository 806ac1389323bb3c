namespace UltraViewEVP.Vos
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using UltraViewEVP.Configuration.Registry;

    /// <summary>
    /// Base of the configuration model's parts: value equality over the values each part lists,
    /// lists compared item by item, and the registry reading and writing they share.
    /// </summary>
    public abstract class ConfigurationItem
    {
        /// <summary>
        /// Gets the values that two equal parts share.
        /// </summary>
        protected abstract object[] EqualityValues { get; }

        /// <summary>
        /// Determines whether two parts hold the same values; two nulls are equal.
        /// </summary>
        /// <param name="left">First part.</param>
        /// <param name="right">Second part.</param>
        /// <returns>True when equal.</returns>
        public static bool operator ==(ConfigurationItem left, ConfigurationItem right)
        {
            return object.Equals(left, right);
        }

        /// <summary>
        /// Determines whether two parts differ.
        /// </summary>
        /// <param name="left">First part.</param>
        /// <param name="right">Second part.</param>
        /// <returns>True when they differ.</returns>
        public static bool operator !=(ConfigurationItem left, ConfigurationItem right)
        {
            return !object.Equals(left, right);
        }

        /// <summary>
        /// Determines whether an object is a part of the same type holding the same values.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>True when equal.</returns>
        public override bool Equals(object obj)
        {
            ConfigurationItem other = obj as ConfigurationItem;
            if (object.ReferenceEquals(other, null) || other.GetType() != this.GetType())
            {
                return false;
            }

            object[] mine = this.EqualityValues;
            object[] theirs = other.EqualityValues;
            for (int i = 0; i < mine.Length; i++)
            {
                IList myList = mine[i] as IList;
                IList theirList = theirs[i] as IList;
                if (myList != null && theirList != null)
                {
                    if (myList.Count != theirList.Count)
                    {
                        return false;
                    }

                    for (int j = 0; j < myList.Count; j++)
                    {
                        if (!object.Equals(myList[j], theirList[j]))
                        {
                            return false;
                        }
                    }
                }
                else if (!object.Equals(mine[i], theirs[i]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Gets a hash code from the values that are not lists.
        /// </summary>
        /// <returns>Hash code.</returns>
        public override int GetHashCode()
        {
            int hash = 17;
            foreach (object value in this.EqualityValues)
            {
                if (!(value is IList))
                {
                    hash = (hash * 31) + (value == null ? 0 : value.GetHashCode());
                }
            }

            return hash;
        }

        /// <summary>
        /// Writes the part's values into a registry node.
        /// </summary>
        /// <param name="node">Node of the part.</param>
        internal abstract void WriteRegistry(VWRegistryNode node);

        /// <summary>
        /// Reads the part's values from a registry node.
        /// </summary>
        /// <param name="node">Node of the part.</param>
        internal abstract void ReadRegistry(VWRegistryNode node);

        /// <summary>
        /// Writes a part as a node; a null part writes nothing.
        /// </summary>
        /// <param name="parent">Parent node.</param>
        /// <param name="name">Name of the part's node.</param>
        /// <param name="item">The part, or null.</param>
        internal static void WriteItem(VWRegistryNode parent, string name, ConfigurationItem item)
        {
            if (item != null)
            {
                item.WriteRegistry(parent.AddSubNode(name));
            }
        }

        /// <summary>
        /// Reads a part written by WriteItem.
        /// </summary>
        /// <typeparam name="T">Part type.</typeparam>
        /// <param name="parent">Parent node.</param>
        /// <param name="name">Name of the part's node.</param>
        /// <returns>The part, or null when its node is absent.</returns>
        internal static T ReadItem<T>(VWRegistryNode parent, string name) where T : ConfigurationItem, new()
        {
            VWRegistryNode node;
            if (!parent.SubNodes.TryGetValue(name, out node))
            {
                return null;
            }

            T item = new T();
            item.ReadRegistry(node);
            return item;
        }

        /// <summary>
        /// Writes a list as a node holding one numbered node per item.
        /// </summary>
        /// <typeparam name="T">Item type.</typeparam>
        /// <param name="parent">Parent node.</param>
        /// <param name="name">Name of the list's node.</param>
        /// <param name="items">The items.</param>
        internal static void WriteList<T>(VWRegistryNode parent, string name, List<T> items) where T : ConfigurationItem
        {
            VWRegistryNode node = parent.AddSubNode(name);
            for (int i = 0; i < items.Count; i++)
            {
                WriteItem(node, i.ToString(CultureInfo.InvariantCulture), items[i]);
            }
        }

        /// <summary>
        /// Reads a list written by WriteList; an absent node gives an empty list.
        /// </summary>
        /// <typeparam name="T">Item type.</typeparam>
        /// <param name="parent">Parent node.</param>
        /// <param name="name">Name of the list's node.</param>
        /// <returns>The items.</returns>
        internal static List<T> ReadList<T>(VWRegistryNode parent, string name) where T : ConfigurationItem, new()
        {
            List<T> items = new List<T>();
            VWRegistryNode node;
            if (parent.SubNodes.TryGetValue(name, out node))
            {
                foreach (string itemName in node.SubNodes.Keys)
                {
                    items.Add(ReadItem<T>(node, itemName));
                }
            }

            return items;
        }

        /// <summary>
        /// Writes a text key; a null text writes nothing.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="key">Key name.</param>
        /// <param name="value">The text.</param>
        internal static void WriteString(VWRegistryNode node, string key, string value)
        {
            if (value != null)
            {
                node.AddSubKey(key, value);
            }
        }

        /// <summary>
        /// Reads a text key.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="key">Key name.</param>
        /// <returns>The text, or null when the key is absent.</returns>
        internal static string ReadString(VWRegistryNode node, string key)
        {
            VWRegistryKey registryKey;
            return node.SubKeys.TryGetValue(key, out registryKey) ? registryKey.KeyValueStr : null;
        }

        /// <summary>
        /// Reads a dword key.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="key">Key name.</param>
        /// <returns>The number, or 0 when the key is absent.</returns>
        internal static int ReadInt(VWRegistryNode node, string key)
        {
            string value = ReadString(node, key);
            return value == null ? 0 : int.Parse(value, CultureInfo.InvariantCulture);
        }
    }
}
