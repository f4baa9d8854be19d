/*
 * Immutable set of SMTP connection settings plus four SendTo flags, loaded together with the
 * global configuration and cached in the holder.
 */
namespace CustomerPanel.Data.Infrastructure.Configuration.Concrete
{
    public class EmailConfiguration
    {
        /// <summary>
        /// The flags are taken in the order customer, contact, supervision, canvasser. Callers
        /// using positional arguments must follow that order even though the assignments below are
        /// listed differently.
        /// </summary>
        public EmailConfiguration(string serverSMTP, string userSMTP, string password, string senderAddressSMTP,
            string senderNameSMTP, string confirmAddressSMTP, string portSMTP, bool anonymousLoginSMTP,
            byte protocolSMTP, bool sendToCustomer, bool sendToContact, bool sendToSupervision, bool sendToCanvasser)
        {
            ServerSMTP = serverSMTP;
            UserSMTP = userSMTP;
            Password = password;
            SenderAddressSMTP = senderAddressSMTP;
            SenderNameSMTP = senderNameSMTP;
            ConfirmAddressSMTP = confirmAddressSMTP;
            PortSMTP = portSMTP;
            AnonymousLoginSMTP = anonymousLoginSMTP;
            ProtocolSMTP = protocolSMTP;
            SendToCanvasser = sendToCanvasser;
            SendToSupervision = sendToSupervision;
            SendToCustomer = sendToCustomer;
            SendToContact = sendToContact;
        }

        public string ServerSMTP { get; }
        public string UserSMTP { get; }
        public string Password { get; }
        public string SenderAddressSMTP { get; }
        public string SenderNameSMTP { get; }
        public string ConfirmAddressSMTP { get; }
        /// <summary>
        /// The port is kept as a string and the protocol as a byte, exactly as supplied; nothing
        /// here validates or parses them.
        /// </summary>
        public string PortSMTP { get; }
        public bool AnonymousLoginSMTP { get; }
        public byte ProtocolSMTP { get; }
        public bool SendToCustomer { get; }
        public bool SendToContact { get; }
        public bool SendToSupervision { get; }
        public bool SendToCanvasser { get; }
    }
}
