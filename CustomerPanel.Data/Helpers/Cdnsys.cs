namespace CustomerPanel.Data.Helpers
{
    /// <summary>
    /// XL API thread handling: the API calls of one print or order must run on a thread attached
    /// to the XL API.
    /// </summary>
    public class Cdnsys
    {
        /// <summary>
        /// Attaches the current thread to the XL API before XLLogin. The XL API stand-in (cdn_api)
        /// has no thread attachment call, so nothing is done here.
        /// </summary>
        public void AttachThread()
        {
        }
    }
}
