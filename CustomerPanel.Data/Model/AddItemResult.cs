/*
 * Pairs the id of an added item with a flag saying whether the add succeeded.
 */
namespace CustomerPanel.Data.Model
{
    public class AddItemResult
    {
        public AddItemResult(int id, bool success)
        {
            Id = id;
            Success = success;
        }

        public int Id { get; set; }
        public bool Success { get; set; }
    }
}
