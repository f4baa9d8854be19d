/*
 * Holds object type codes in the Altum namespace; the Xl enum of the same name uses different
 * numbers.
 */
namespace CustomerPanel.Data.Infrastructure.Objects.Const.Altum
{
    public enum ObjectType
    {
        Customer = 1,
        Article = 35,
        Order = 32
    }
}
