namespace UltraViewEVP.Tools
{
    /// <summary>
    /// The last failure of an <see cref="RpcClient"/>.
    /// </summary>
    public class RpcError
    {
        /// <summary>
        /// The kind of failure.
        /// </summary>
        private RpcErrorCode code;

        /// <summary>
        /// Initializes a new instance of the <see cref="RpcError"/> class.
        /// </summary>
        /// <param name="code">The kind of failure.</param>
        public RpcError(RpcErrorCode code)
        {
            this.code = code;
        }

        /// <summary>
        /// Gets the kind of failure.
        /// </summary>
        public RpcErrorCode Code
        {
            get
            {
                return this.code;
            }
        }
    }
}
