/*
 * Defines error codes where zero means no error.
 */
namespace UltraViewEVP.Configuration
{
    public enum VWErrorCode
    {
        NO_ERROR = 0,
        /// <summary>
        /// Numbered from 1 onward, so reordering members changes their values.
        /// </summary>
        CONNECTION_ERROR,
        ALREADY_CONNECTED,
        CONFIGURATION_INVALID,
        INCORRECT_VERSION,
        TIMED_OUT,
        VOS_ERROR
    }
}
