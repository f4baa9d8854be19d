/*
 * Password-reminder request. IsValid requires a non-empty CustomerName and UserName.
 * CompanyGroupId is not checked, so an empty group id still passes.
 */
namespace CustomerPanel.Models.RemindPassword
{
    public class CreateRemindRequestModel
    {
        public string CustomerName { get; set; }
        public string UserName { get; set; }
        public string CompanyGroupId { get; set; }

        private bool Validate()
        {
            return (!string.IsNullOrEmpty(CustomerName) && !string.IsNullOrEmpty(UserName));
        }

        public bool IsValid
        {
            get
            {
                return Validate();
            }
        }
    }
}
