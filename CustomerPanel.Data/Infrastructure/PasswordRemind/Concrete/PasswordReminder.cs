/*
 * Holds one password reminder: the contact and customer it belongs to, an optional customer group,
 * the email to use, its hash code and its creation time. The eight-argument constructor delegates
 * to the seven-argument one and then sets the group id, which the shorter constructor leaves null.
 */
using CustomerPanel.Data.Infrastructure.PasswordRemind.Abstract;
using System;

namespace CustomerPanel.Data.Infrastructure.PasswordRemind.Concrete
{
    public class PasswordReminder : IPasswordReminder
    {
        public PasswordReminder
        (
            int id,
            int contactId,
            int customerId,
            DateTime date,
            string email,
            int? customerGroupId,
            string hashCode,
            string name
        )
            : this
            (
                id,
                contactId,
                customerId,
                date,
                email,
                hashCode,
                name
            )
        {
            CustomerGroupId = customerGroupId;
        }

        public PasswordReminder
        (
            int id,
            int contactId,
            int customerId,
            DateTime date,
            string email,
            string hashCode,
            string name
        )
        {
            Id = id;
            ContactId = contactId;
            CustomerId = customerId;
            CreationDate = date;
            Email = email;
            HashCode = hashCode;
            Name = name;
        }

        #region Properties

        public int Id { get; private set; }
        public int ContactId { get; private set; }
        public int CustomerId { get; private set; }
        public DateTime CreationDate { get; private set; }
        public string Email { get; private set; }
        public int? CustomerGroupId { get; private set; }
        public string HashCode { get; private set; }
        /// <summary>
        /// Recomputed on every read against local time: created at 10:00 and read at 10:29 gives 29
        /// minutes, which is under 30, so true; read at 10:30 gives false.
        /// </summary>
        public bool IsActual => DateTime.Now.Subtract(CreationDate).TotalMinutes < 30;
        public string Name { get; private set; }
        #endregion
    }
}
