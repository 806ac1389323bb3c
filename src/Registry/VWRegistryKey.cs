namespace UltraViewEVP.Configuration.Registry
{
    using System.Globalization;

    /// <summary>
    /// A registry key: a name and a text or dword value.
    /// </summary>
    public class VWRegistryKey
    {
        /// <summary>
        /// Key name.
        /// </summary>
        private string name;

        /// <summary>
        /// Value: an int for a dword, else a string.
        /// </summary>
        private object value;

        /// <summary>
        /// Initializes a new instance of the VWRegistryKey class.
        /// </summary>
        /// <param name="name">Key name.</param>
        /// <param name="value">An int for a dword, else a string.</param>
        internal VWRegistryKey(string name, object value)
        {
            this.name = name;
            this.value = value;
        }

        /// <summary>
        /// Gets the value as text; a dword as its decimal number.
        /// </summary>
        public string KeyValueStr
        {
            get
            {
                return this.value is int ? ((int)this.value).ToString(CultureInfo.InvariantCulture) : (string)this.value;
            }
        }

        /// <summary>
        /// Sets a text value.
        /// </summary>
        /// <param name="value">The value.</param>
        public void SetValue(string value)
        {
            this.value = value;
        }

        /// <summary>
        /// Gives the "name"=value line of the key.
        /// </summary>
        /// <returns>Registry text.</returns>
        public override string ToString()
        {
            string text = this.value is int ? "dword:" + ((int)this.value).ToString("x8", CultureInfo.InvariantCulture) : Quote((string)this.value);
            return Quote(this.name) + "=" + text;
        }

        /// <summary>
        /// Quotes a text, escaping backslashes and quotes.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>Quoted text.</returns>
        private static string Quote(string text)
        {
            return "\"" + (text ?? string.Empty).Replace(@"\", @"\\").Replace("\"", "\\\"") + "\"";
        }
    }
}
