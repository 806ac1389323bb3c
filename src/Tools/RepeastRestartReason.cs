namespace UltraViewEVP.Tools
{
    /// <summary>
    /// The retry reasons the VOS gives in the retryReason field of a notify reply.
    /// </summary>
    public enum RepeastRestartReason
    {
        /// <summary>
        /// The restart was done; nothing needs repeating.
        /// </summary>
        RETRY_DO_NOT = 0
    }
}
