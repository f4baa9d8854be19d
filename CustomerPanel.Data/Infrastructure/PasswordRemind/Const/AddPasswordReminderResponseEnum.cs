/*
 * Lists the outcomes of adding a password reminder; EmailDoesNotExist is 0 and therefore the
 * default.
 */
namespace CustomerPanel.Data.Infrastructure.PasswordRemind.Const
{
    public enum AddPasswordReminderResponseEnum
    {
        EmailDoesNotExist,
        Exception,
        ReminderSuccessfullyAdded
    }
}
