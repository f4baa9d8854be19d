/*
 * Offers two asynchronous SendMail overloads that both take recipients and an EmailConfiguration:
 * one takes url strings, the other a three-set Results of mail parameters and a MailType.
 */
using Insight.Database;
using System.Threading.Tasks;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Configuration.Concrete;
using CustomerPanel.Data.Infrastructure.EmailPermissions.Abstract;

namespace CustomerPanel.Data.Repositories.Interfaces
{
    public interface IMailRepository
    {
        Task SendMail(string[] to, EmailConfiguration emailConfiguration, string[] url);

        /// <summary>
        /// priceAndDeliveryPermissions defaults to null, so callers without permissions may leave
        /// it out.
        /// </summary>
        Task SendMail(string[] to, EmailConfiguration emailConfiguration, Results<object, object, object> mailParameters,
            MailType mailType, IPriceAndDeliveryPermissions priceAndDeliveryPermissions = null);
    }
}
