/*
 * Carries the outcome of adding a password reminder as an enum value.
 */
using CustomerPanel.Data.Infrastructure.PasswordRemind.Abstract;
using CustomerPanel.Data.Infrastructure.PasswordRemind.Const;

namespace CustomerPanel.Data.Infrastructure.PasswordRemind.Concrete
{
    public class AddPasswordReminderResponse : IAddPasswordReminderResponse
    {
        /// <summary>
        /// Called without an argument, the response reports Exception.
        /// </summary>
        public AddPasswordReminderResponse(AddPasswordReminderResponseEnum addPasswordReminderResponseEnum = AddPasswordReminderResponseEnum.Exception)
        {
            ReminderAdded = addPasswordReminderResponseEnum;
        }

        public AddPasswordReminderResponseEnum ReminderAdded { get; private set; }
    }
}
