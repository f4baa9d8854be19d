/*
 * Article group id, name and expand flag, held as public fields.
 */
namespace CustomerPanel.Data.Model
{
    public class ArticleGroup
    {
        public int Id;
        public string Name;
        public byte isExpand;
    }
}
