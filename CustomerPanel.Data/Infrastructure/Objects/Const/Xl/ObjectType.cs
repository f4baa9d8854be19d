/*
 * Holds object type codes in the Xl namespace; Order shares the value 960 with
 * XlDocumentType.Order.
 */
namespace CustomerPanel.Data.Infrastructure.Objects.Const.Xl
{
    public enum ObjectType
    {
        Customer = 32,
        Article = 16,
        Order = 960
    }
}
