/*
 * Criteria for listing promotions, made up of a single free search text.
 */
namespace CustomerPanel.Data.Model
{
    public class PromotionFilter
    {
        public string SearchText { get;set; }
    }
}
