/*
 * Holds the price and discount figures of one result as a value type, copied on assignment. Prices
 * are stored as doubles and discount amounts as decimals, alongside a promotion count, precision
 * and currency.
 */
namespace CustomerPanel.Data.Model
{
    public struct Discount
    {
        public double NetPrice;
        public double GrossPrice;
        public double BaseNetPrice;
        public double BaseGrossPrice;
        public decimal DiscountPrice;
        public decimal BasePrice;
        public decimal DiscountEffective;
        public decimal DiscountPromotion;
        public decimal DiscountCorrection;
        public decimal KgoValue;
        public int Promotions;
        public int Precision;
        public string Currency;
    }
}
