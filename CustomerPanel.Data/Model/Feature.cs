/*
 * One feature value row: class id, value text and value id.
 */
namespace CustomerPanel.Data.Model
{
    public class Feature
    {
        public int PTE_ClassId { get; set; }

        public string PTE_Value { get; set; }

        public int PTE_ValueId { get; set; }
    }
}
