/*
 * A mail repository variant that inherits all behaviour from its base class unchanged.
 */
using CustomerPanel.Data.Repositories.Base;

namespace CustomerPanel.Data.Repositories.Altum
{
    public class MailRepositoryAltum : MailRepositoryBase
    {
    }
}
