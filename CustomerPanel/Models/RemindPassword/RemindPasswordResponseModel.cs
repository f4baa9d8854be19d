/*
 * Result of setting a new password: a success flag and a message.
 */
namespace CustomerPanel.Models.RemindPassword
{
    public class RemindPasswordResponseModel
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }
}
