/*
 * New-password request. IsValid requires both passwords to be non-empty and equal, and Hash is not
 * checked here.
 */
namespace CustomerPanel.Models.RemindPassword
{
    public class RemindPasswordRequestModel
    {
        public string Hash { get; set; }
        public string Password { get; set; }
        public string RepeatPassword { get; set; }

        public bool IsValid
        {
            get
            {
                return Validate();
            }
        }

        private bool CheckPasswordIsTheSame()
        {
            // The static string.Equals compares ordinally, so "Abc" and "abc" do not match.
            return string.Equals(Password, RepeatPassword);
        }

        private bool Validate()
        {
            return !string.IsNullOrEmpty(Password) && !string.IsNullOrEmpty(RepeatPassword) && CheckPasswordIsTheSame();
        }
    }
}
