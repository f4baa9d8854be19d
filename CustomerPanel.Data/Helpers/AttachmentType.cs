namespace CustomerPanel.Data.Helpers
{
    /// <summary>
    /// XL object types of attachments.
    /// </summary>
    public enum AttachmentType : byte
    {
        /// <summary>
        /// Attachments of the customer card (XL object type of a customer).
        /// </summary>
        AttachmentCategory = 32
    }
}
