/*
 * Two application kinds: XL is 0, the default value, and Altum is 1.
 */
namespace CustomerPanel.Data.Helpers
{
    public enum ApplicationType
    {
        Altum = 1,
        XL = 0
    }
}
