/*
 * Reset-hash request; IsValid is true for any non-empty Hash.
 */
namespace CustomerPanel.Models.RemindPassword
{
    public class CheckIsHashValidRequestModel
    {
        public bool IsValid { get { return !string.IsNullOrEmpty(Hash); } }
        public string Hash { get; set; }
    }
}
