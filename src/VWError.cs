/*
 * Holds an error code and an optional message, both set only by the constructors and read back
 * through properties.
 */
namespace UltraViewEVP.Configuration
{
    public class VWError
    {
        private VWErrorCode code;
        private string message = string.Empty;

        public VWError(VWErrorCode code)
        {
            this.code = code;
            this.message = string.Empty;
        }

        /// <summary>
        /// Stores message as passed, so a null argument stays null, unlike the code-only
        /// constructor's empty string.
        /// </summary>
        public VWError(VWErrorCode code, string message)
        {
            this.code = code;
            this.message = message;
        }

        public VWErrorCode Code
        {
            get
            {
                return code;
            }
        }
        public string Message
        {
            get
            {
                return message;
            }
        }
    }
}
