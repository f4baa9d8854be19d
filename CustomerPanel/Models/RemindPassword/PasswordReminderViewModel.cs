/*
 * View model that carries only the reset hash to the page.
 */
namespace CustomerPanel.Models.RemindPassword
{
    public class PasswordReminderViewModel
    {
        public string Hash { get; set; }
    }
}
