/*
 * Describes a password reminder record: owner ids, email, name, hash code, creation date and a
 * current flag, with a nullable customer group id.
 */
namespace CustomerPanel.Data.Infrastructure.PasswordRemind.Abstract
{
    using System;

    public interface IPasswordReminder
    {
        int Id { get; }
        int ContactId { get; }
        int CustomerId { get; }
        DateTime CreationDate { get; }
        string Email { get; }
        int? CustomerGroupId { get; }
        string HashCode { get; }
        bool IsActual { get; }
        string Name { get; }
    }
}
