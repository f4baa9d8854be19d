/*
 * Login data made up of a customer id, a person number and a password.
 */
namespace CustomerPanel.Data.Model
{
    public class LoginInfo
    {
        public int CustomerId { get; set; }

        public int PersonNo { get; set; }

        public string Password { get; set; }
    }
}
