/*
 * Two version identifiers: C5 is 0 and C8 is 1.
 */
namespace CustomerPanel.Data.Helpers
{
    public enum XlVersion
    {
        C5,
        C8
    }
}
