/*
 * Login form model. The three credentials are required, each with a localized message keyed by its
 * label. Password is marked for password input, and the other fields are optional.
 */
using CustomerPanel.Infrastructure;
using System.ComponentModel.DataAnnotations;

namespace CustomerPanel.Models
{
    public class LoginModel
    {
        [LocalizedRequired(ResourceKey = "Company")]
        public string CustomerName { get; set; }

        [LocalizedRequired(ResourceKey = "Employee")]
        public string UserName { get; set; }

        [DataType(DataType.Password)]
        [LocalizedRequired(ResourceKey = "Password")]
        public string Password { get; set; }

        public string CompanyGroupId { get; set; }

        public bool RememberMe { get; set; }

        public bool LoginConfirmation { get; set; }
    }
}
