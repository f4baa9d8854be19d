/*
 * Parameter class holding an id, a byte type code and display text.
 */
namespace CustomerPanel.Data.Model
{
    public class ParameterClassInfo
    {
        public int Id { get;set; }
        public byte Type {get;set;}
        public string Text { get;set; }
    }
}
