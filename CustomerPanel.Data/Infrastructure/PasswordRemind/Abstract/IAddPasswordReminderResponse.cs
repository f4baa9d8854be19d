/*
 * Reports the outcome of adding a password reminder as one enum value.
 */
namespace CustomerPanel.Data.Infrastructure.PasswordRemind.Abstract
{
    using Const;

    public interface IAddPasswordReminderResponse
    {
        AddPasswordReminderResponseEnum ReminderAdded { get; }
    }
}
