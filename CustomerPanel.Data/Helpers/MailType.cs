/*
 * Kinds of mail: Order, Inquiry, Complaint and Password, numbered from 0.
 */
namespace CustomerPanel.Data.Helpers
{
    public enum MailType
    {
        Order,
        Inquiry,
        Complaint,
        Password
    }
}
