/*
 * Immutable key of a product id and a unit name with value equality. Two instances with the same
 * id and the same unit name (ordinal string comparison) are equal and hash alike, so they fall
 * into one group.
 */
using System;

namespace CustomerPanel.Data.DatabaseAdditionalTypes
{
    /// <summary>
    /// Nie używane - sekwencje uniemożliwiają wyświetlanie "podpowiedzi" z pgmGlobalAutoComplete.aspx dla procedur składowanych, brak tej odpowiedniej
    /// opcji w Insighcie
    /// </summary>
    public class ProductIdWithUnit
    {
        public ProductIdWithUnit(int productId, string unitName)
        {
            ProductId = productId;
            UnitName = unitName;
        }

        public int ProductId { get; }

        public string UnitName { get; }

        #region Equals/hashcode - used for grouping

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // Requires exactly the same runtime type, so a derived instance never equals a base
            // one even when the fields match.
            return obj.GetType() == GetType() && Equals((ProductIdWithUnit) obj);
        }

        protected bool Equals(ProductIdWithUnit other)
        {
            return ProductId == other.ProductId && string.Equals(UnitName, other.UnitName);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // ProductId is multiplied by 397 before the XOR, and unchecked lets the product
                // wrap on overflow. For example, ProductId 10 with a null UnitName gives 3970.
                return (ProductId*397) ^ (UnitName != null ? UnitName.GetHashCode() : 0);
            }
        }

        #endregion
    }
}
