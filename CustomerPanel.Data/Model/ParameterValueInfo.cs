/*
 * One parameter value holding an id, display text and a raw value string.
 */
namespace CustomerPanel.Data.Model
{
    public class ParameterValueInfo
    {
        public int Id { get;set; }
        public string Text { get;set; }
        public string Value { get;set; }
    }
}
