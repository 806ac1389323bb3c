namespace UltraViewEVP.Tools
{
    /// <summary>
    /// The kinds of failure an <see cref="RpcClient"/> records in its LastError.
    /// </summary>
    public enum RpcErrorCode
    {
        /// <summary>
        /// No failure.
        /// </summary>
        NO_ERROR,

        /// <summary>
        /// The connection could not be made, was not made, or dropped.
        /// </summary>
        CONNECTION_ERROR,

        /// <summary>
        /// The connection or the reply did not come within the time-out.
        /// </summary>
        TIMED_OUT
    }
}
