/*
 * Request shapes for adding cart lines. CartItemsList wraps a list of CartItems.
 */
using System.Collections.Generic;

namespace CustomerPanel.Models.Cart
{
    /// <summary>
    /// Each line names an article, a quantity and a unit, with optional item, warehouse, quote and
    /// discount values.
    /// </summary>
    public class CartItems
    {
        public byte Id { get; set; }

        public int? ItemId { get; set; }

        public int ArticleId { get; set; }

        public decimal Quantity { get; set; }

        public int? WarehouseId { get; set; }

        public string Features { get; set; }

        public int? FromQuote { get; set; }

        public short UnitDefault { get; set; }

        public bool? CalculateDiscount { get; set; }
    }

    public class CartItemsList
    {
        public List<CartItems> Items { get; set; }
    }
}
