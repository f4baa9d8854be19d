/*
 * Result of a reminder request: a success flag and a message.
 */
namespace CustomerPanel.Models.RemindPassword
{
    public class CreateRemindResponseModel
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }
}
