/*
 * Names twelve list pages with implicit values running from 0 for ErrorList to 11 for
 * JobOrderList.
 */
namespace CustomerPanel.Data.Helpers
{
    public enum Page
    {
        ErrorList,
        ItemList,
        OrderList,
        PackageList,
        PendingList,
        QuoteList,
        InquiryList,
        PaymentList,
        PromotionList,
        ComplaintList,
        ServiceJobList,
        JobOrderList
    }
}
