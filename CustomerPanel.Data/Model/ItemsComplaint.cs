/*
 * Complaint item row holding an item id, a source document id and CPT_No.
 */
namespace CustomerPanel.Data.Model
{
    public class ItemsComplaint
    {
        public int CPT_ItemId { get;set; }
        public int CPT_SourceDocumentId { get;set; }
        public int CPT_No { get;set; }
    }
}
