namespace UltraViewEVP.Tools
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    /// <summary>
    /// The parsed reply line of a VOS call: <c>OK</c> then <c>name=value</c> pairs separated by
    /// commas, or <c>ERROR</c> and a reason.
    /// </summary>
    public class RpcOutputParameters
    {
        /// <summary>
        /// Whether the reply was an <c>OK</c> reply.
        /// </summary>
        private bool rpcWasCalled;

        /// <summary>
        /// The reply's values by name.
        /// </summary>
        private Dictionary<string, object> outputParameters = new Dictionary<string, object>();

        /// <summary>
        /// Initializes a new instance of the <see cref="RpcOutputParameters"/> class.
        /// </summary>
        /// <param name="reply">The reply line.</param>
        public RpcOutputParameters(string reply)
        {
            this.rpcWasCalled = reply == "OK" || (reply != null && reply.StartsWith("OK ", StringComparison.Ordinal));
            int i = 3;
            while (this.rpcWasCalled && i < reply.Length)
            {
                int equals = reply.IndexOf('=', i);
                if (equals < 0)
                {
                    break;
                }
                string name = reply.Substring(i, equals - i);
                int start = equals + 1;
                int end;
                if (start < reply.Length && reply[start] == '"')
                {
                    // A backslash hides the next character from the search for the closing quote;
                    // the text is kept as it is.
                    end = start + 1;
                    while (end < reply.Length && reply[end] != '"')
                    {
                        end += reply[end] == '\\' ? 2 : 1;
                    }
                    end = Math.Min(end, reply.Length);
                    this.outputParameters[name] = reply.Substring(start + 1, end - start - 1);
                    i = end + 2;
                }
                else
                {
                    end = reply.IndexOf(',', start);
                    if (end < 0)
                    {
                        end = reply.Length;
                    }
                    this.outputParameters[name] = RpcOutputParameters.ParseValue(reply.Substring(start, end - start));
                    i = end + 1;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the call succeeded (an <c>OK</c> reply).
        /// </summary>
        public bool RpcWasCalled
        {
            get
            {
                return this.rpcWasCalled;
            }
        }

        /// <summary>
        /// Gets the reply's values by name: a boxed int, bool, or string (without its quotes).
        /// </summary>
        public Dictionary<string, object> OutputParameters
        {
            get
            {
                return this.outputParameters;
            }
        }

        /// <summary>
        /// Turns an unquoted value into an int or a bool; other text stays a string.
        /// </summary>
        /// <param name="text">The value's text.</param>
        /// <returns>The boxed value.</returns>
        private static object ParseValue(string text)
        {
            int number;
            if (int.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out number))
            {
                return number;
            }
            if (text == "true" || text == "false")
            {
                return text == "true";
            }
            return text;
        }
    }
}
