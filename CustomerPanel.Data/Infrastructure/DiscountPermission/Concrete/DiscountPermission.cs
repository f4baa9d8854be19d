/*
 * Holds one discount-permission flag, either given directly or combined from a personal flag and
 * an optional global flag.
 */
using CustomerPanel.Data.Infrastructure.DiscountPermission.Abstract;

namespace CustomerPanel.Data.Infrastructure.DiscountPermission.Concrete
{
    internal class DiscountPermission : IDiscountPermission
    {
        public DiscountPermission(bool value)
        {
            Value = value;
        }

        public DiscountPermission(bool personalDiscountPermission, bool? globalDiscountPermission)
        {
            // A null global flag counts as denied, so true with null gives false.
            Value = (personalDiscountPermission && globalDiscountPermission == true);
        }

        public bool Value { get; private set; }
    }
}
