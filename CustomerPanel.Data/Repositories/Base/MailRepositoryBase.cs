/*
 * Builds HTML notification emails from template files and sends them over SMTP. Each public
 * SendMail first runs Validate, which copies the SMTP settings into instance fields and makes the
 * method throw the application exception when they are incomplete. It then fills the template into
 * the shared _messageBody, splits it on "@topic@" into subject and body, and passes both to
 * PrepareMail, which builds the message and client from those fields. MessageBodyReplace fills
 * placeholders from Insight.Database result sets and repeats the item row once per item. Failures
 * while preparing or sending are logged and not rethrown.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Configuration.Concrete;
using CustomerPanel.Data.Infrastructure.EmailPermissions.Abstract;
using CustomerPanel.Data.Model;
using CustomerPanel.Data.Repositories.Interfaces;
using CustomerPanel.Data.Security;
using CustomerPanel.IndexServiceInterface;
using Insight.Database;
using EmailConfiguration = CustomerPanel.Data.Infrastructure.Configuration.Concrete.EmailConfiguration;

namespace CustomerPanel.Data.Repositories.Base
{
    /// <summary>
    /// Obsługa operacji mailowych
    /// </summary>
    public class MailRepositoryBase : IMailRepository
    {
        /// <summary>
        /// Working copy of the template text, rewritten in place by each replacement step and read
        /// when splitting off the subject.
        /// </summary>
        private string _messageBody;
        private string _serverSMTP;
        private bool _anonymousLoginSMTP;
        private string _userSMTP;
        private string _passwordSMTP;
        private string _senderAddressSMTP;
        private string _senderNameSMTP;
        private string _confirmAddressSMTP;
        /// <summary>
        /// Filled only by Validate's TryParse of the configured port string.
        /// </summary>
        private int _portSMTP;
        private byte _protocolSMTP;

        /// <summary>
        /// url[0] is the link placed in the mail and url[1] is the file path of the template to
        /// read.
        /// </summary>
        public async Task SendMail(string[] to, EmailConfiguration emailConfiguration, string[] url)
        {
            if (!Validate(emailConfiguration))
            {
                Logger.Log("Skonfiguruj ustawienia SMTP", true);
                throw new DalnerixB2BException("Aplikacja tymczasowo niedostępna. Skontaktuj się z administratorem.");
            }

            // The template is read outside the try block, so a missing file or a bad path reaches
            // the caller instead of being logged.
            using (StreamReader reader = new StreamReader(url[1], Encoding.GetEncoding(1250)))
            {
                _messageBody = reader.ReadToEnd();
            }
            // The link is HTML-encoded once and used as both the href value and the visible text
            // of the anchor.
            var encodedUrl = HttpUtility.HtmlEncode(url[0]);
            _messageBody = Regex.Replace(_messageBody, "@url@", "<a href='" + encodedUrl + "'>" + encodedUrl + "</a>",
                RegexOptions.IgnoreCase);

            // Text before "@topic@" becomes the subject and text after it the body, so
            // "Reset@topic@<p>Hi</p>" gives subject "Reset". Without the marker there is no
            // element 1, and the failure inside PrepareMail is only logged.
            var subjectAndBody = _messageBody.ToString().Split(new[] { "@topic@" }, StringSplitOptions.None);

            try
            {
                MailMessage message;
                var smtpClient = PrepareMail(subjectAndBody, to, out message);
                message.IsBodyHtml = true;

                await SendMailEx.SendMailExAsync(smtpClient, message);
            }
            catch (FormatException ex)
            {
                // Both handlers log the same way, so a bad address format and any other failure
                // end the call quietly.
                Logger.Log(ex, true);
            }
            catch (Exception ex)
            {
                Logger.Log(ex, true);
            }
        }

        /// <summary>
        /// Wysyłka wiadomości o Zamówieniu
        /// </summary>
        public async Task SendMail(string[] to, EmailConfiguration emailConfiguration, Insight.Database.Results<dynamic, dynamic, dynamic> mailParameters, MailType mailType, IPriceAndDeliveryPermissions priceAndDeliveryPermissions = null)
        {
            // Validation must run first because PrepareMail reads only the fields that it sets.
            if (!Validate(emailConfiguration))
            {
                Logger.Log("Skonfiguruj ustawienia SMTP", true);
                throw new DalnerixB2BException("Aplikacja tymczasowo niedostępna. Skontaktuj się z administratorem.");
            }

            // Order and complaint templates have item rows. Only orders also receive the price and
            // delivery visibility flags.
            switch (mailType)
            {
                case MailType.Order:
                    MessageBodyReplace(mailParameters, "~/Templates/Mails/order{0}.html", true, priceAndDeliveryPermissions);
                    break;
                case MailType.Inquiry:
                    MessageBodyReplace(mailParameters, "~/Templates/Mails/inquiry{0}.html", false);
                    break;
                case MailType.Complaint:
                    MessageBodyReplace(mailParameters, "~/Templates/Mails/complaint{0}.html", true);
                    break;
            }

            // The contact is the second '|'-separated part of the current identity name. For
            // "x|Sales", "Sales" is inserted.
            _messageBody = Regex.Replace(_messageBody, "@contact@", HttpUtility.HtmlEncode(IdentityService.GetIdentity().Name.Split(new[] { '|' })[1]), RegexOptions.IgnoreCase);
            // The date uses the current culture's short date format.
            _messageBody = Regex.Replace(_messageBody, "@date@", DateTime.Today.ToShortDateString(), RegexOptions.IgnoreCase);

            // Same subject and body split as in the link overload. The placeholder values are
            // already in place before splitting, so they can appear in the subject too.
            var subjectAndBody = _messageBody.ToString().Split(new[] { "@topic@" }, StringSplitOptions.None);

            try
            {
                MailMessage message;
                var smtpClient = PrepareMail(subjectAndBody, to, out message);

                await SendMailEx.SendMailExAsync(smtpClient, message);
            }
            catch (FormatException ex)
            {
                Logger.Log(ex, true);
            }
            catch (Exception ex)
            {
                Logger.Log(ex, true);
            }
        }

        /// <summary>
        /// Metoda do przygotowania maila do wysyłki wiadomości.
        /// </summary>
        private SmtpClient PrepareMail(string[] subjectAndBody, string[] to, out MailMessage message)
        {
            // The message is returned through the out parameter, and the client is the return
            // value. The caller sends both together.
            message = new MailMessage();
            var senderAddress = _senderAddressSMTP;

            message.From = new MailAddress(senderAddress, _senderNameSMTP);
            message.Body = subjectAndBody[1];
            message.Subject = subjectAndBody[0];
            message.BodyEncoding = Encoding.UTF8;
            message.SubjectEncoding = Encoding.UTF8;
            message.IsBodyHtml = true;

            // Empty or null recipients are skipped, not added.
            foreach (var toAddress in to.Where(toAddress => !string.IsNullOrEmpty(toAddress)))
            {
                message.To.Add(toAddress);
            }

            // An optional confirmation address is copied on every mail.
            if (!string.IsNullOrEmpty(_confirmAddressSMTP))
            {
                message.CC.Add(_confirmAddressSMTP);
            }

            var client = new SmtpClient(_serverSMTP);

            // Anonymous login does not need the stored user and password, which Validate does not
            // load in that case.
            if (_anonymousLoginSMTP)
            {
                // The default network credentials are what UseDefaultCredentials = true sets; Mono does not
                // implement that setter.
                client.Credentials = CredentialCache.DefaultNetworkCredentials;
            }
            else
            {
                client.UseDefaultCredentials = false;
                // The stored password is decoded by a different helper depending on the
                // application type.
                var password = AppSettings.GetApplicationType == ApplicationType.Altum
                    ? Helpers.CryptoHelper.DecryptString(_passwordSMTP)
                    : DecodePassword.DecodeString(_passwordSMTP);
                client.Credentials = new NetworkCredential(_userSMTP, password);
            }

            client.DeliveryMethod = SmtpDeliveryMethod.Network;
            client.Port = _portSMTP;
            // SSL is enabled only when the protocol setting equals 2. Any other value sends
            // without SSL.
            client.EnableSsl = _protocolSMTP.Equals((byte)2);
            return client;
        }

        /// <summary>
        /// Metoda do sprawdzenie ustawień konfiguracji SMTP.
        /// </summary>
        private bool Validate(EmailConfiguration configuration)
        {
            // Copies the settings into fields before checking them, so the fields change even when
            // validation fails.
            _serverSMTP = configuration.ServerSMTP;
            _senderAddressSMTP = configuration.SenderAddressSMTP;
            _senderNameSMTP = configuration.SenderNameSMTP;
            _confirmAddressSMTP = configuration.ConfirmAddressSMTP;
            _anonymousLoginSMTP = configuration.AnonymousLoginSMTP;
            var portSMTP = configuration.PortSMTP;
            _protocolSMTP = configuration.ProtocolSMTP;

            // User and password are required and loaded only when anonymous login is off.
            if (!_anonymousLoginSMTP)
            {
                _userSMTP = configuration.UserSMTP;
                _passwordSMTP = configuration.Password;

                if (String.IsNullOrEmpty(_userSMTP) || String.IsNullOrEmpty(_passwordSMTP))
                {
                    return false;
                }
            }

            if (String.IsNullOrEmpty(_serverSMTP) || String.IsNullOrEmpty(_senderAddressSMTP) ||
                String.IsNullOrEmpty(_senderNameSMTP) || String.IsNullOrEmpty(portSMTP) ||
                String.IsNullOrEmpty(_protocolSMTP.ToString()))
                return false;

            // A port that does not parse as an int fails validation. "587" gives true and sets
            // _portSMTP to 587, while "abc" gives false.
            return int.TryParse(portSMTP, out _portSMTP);
        }

        /// <summary>
        /// Fills _messageBody from the culture-specific template. The first row of Set2 supplies
        /// header values, and the rows of Set3 fill one table row each.
        /// </summary>
        public void MessageBodyReplace(Results<dynamic, dynamic, dynamic> mailParameters, string template, bool hasItems, IPriceAndDeliveryPermissions priceAndDeliveryPermissions = null)
        {
            string repeater = "<tbody>";
            string repeaterEnd = "</tbody>";

            // The culture name is cut to its first two characters, so "pl-PL" with
            // "~/Templates/Mails/order{0}.html" opens orderpl.html.
            using (StreamReader reader = new StreamReader(HttpContext.Current.Server.MapPath(String.Format(template, Thread.CurrentThread.CurrentCulture.Name.Remove(2))),
                Encoding.GetEncoding(1250)))
            {
                _messageBody = reader.ReadToEnd();
            }

            // Each column of the first Set2 row replaces "@column@" anywhere in the template,
            // ignoring case, with the HTML-encoded value.
            foreach (var param in mailParameters.Set2[0])
            {
                _messageBody =
                    Regex.Replace(_messageBody.ToString(),
                                  string.Format("@{0}@", ((string)param.Key).ToLower()),
                                  HttpUtility.HtmlEncode(param.Value.ToString()),
                                  RegexOptions.IgnoreCase);

                // The Description column also controls "@display@": an empty or whitespace
                // description hides its block with "none", and any other value shows it with
                // "block".
                if (param.Key == "Description" && String.IsNullOrWhiteSpace(param.Value.ToString()))
                {
                    _messageBody = Regex.Replace(_messageBody.ToString(), "@display@", "none",
                                                 RegexOptions.IgnoreCase);
                }
                else if (param.Key == "Description" && !String.IsNullOrWhiteSpace(param.Value.ToString()))
                {
                    _messageBody = Regex.Replace(_messageBody.ToString(), "@display@", "block",
                                                 RegexOptions.IgnoreCase);
                }
            }

            // Without permissions, "@delivery@" and "@price@" are left unreplaced.
            if (priceAndDeliveryPermissions != null)
            {
                _messageBody = Regex.Replace(_messageBody.ToString(), "@delivery@", priceAndDeliveryPermissions.DeliveryPermission ? "block" : "none", RegexOptions.IgnoreCase);
                _messageBody = Regex.Replace(_messageBody.ToString(), "@price@", priceAndDeliveryPermissions.PricePermission ? "block" : "none", RegexOptions.IgnoreCase);
            }
            // Inquiries stop here, with no item rows.
            if (!hasItems) return;
            var count = mailParameters.Set3.Count;
            // The value 7 is the length of "<tbody>", so itemTable holds the raw row markup
            // between the first "<tbody>" and "</tbody>", with placeholders still unfilled.
            var repeaterStart = _messageBody.ToString().IndexOf(repeater, StringComparison.CurrentCulture) + 7;
            var repeaterEndIndex = _messageBody.ToString().IndexOf(repeaterEnd, StringComparison.CurrentCulture);
            var itemTable = _messageBody.ToString().Substring(repeaterStart, repeaterEndIndex - repeaterStart);

            // Each pass fills the only unfilled row. A fresh copy of the raw row is then appended
            // before "</tbody>" for the next item. With 3 items, rows 1 to 3 are filled in order
            // and no extra empty row remains.
            for (int i = 0; i < count; i++)
            {
                foreach (var item in mailParameters.Set3[i])
                {
                    _messageBody = Regex.Replace(_messageBody.ToString(),
                                                 string.Format("@{0}@", ((string)item.Key).ToLower()),
                                                 HttpUtility.HtmlEncode(item.Value.ToString()),
                                                 RegexOptions.IgnoreCase);
                }

                // No copy is added after the last item, so the table ends with exactly count rows
                // when count is at least 1.
                if (i < count - 1)
                {
                    StringBuilder bodyWithNewRow = new StringBuilder(_messageBody);
                    bodyWithNewRow.Insert(bodyWithNewRow.ToString().IndexOf(repeaterEnd, StringComparison.CurrentCulture), itemTable);
                    _messageBody = bodyWithNewRow.ToString();
                }
            }

        }
    }
}
