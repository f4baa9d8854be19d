/*
 * Wraps a single int in an immutable object whose Value is set at construction and never changes.
 */
namespace CustomerPanel.Data.DatabaseAdditionalTypes
{
    /// <summary>
    /// Używane do optymalizacji zwracanego typu danych. Dane non-unicode zwracane są lepiej.
    /// </summary>
    public class IntegerDatabase
    {
        public IntegerDatabase(int value)
        {
            Value = value;
        }

        public int Value { get; }
    }
}
