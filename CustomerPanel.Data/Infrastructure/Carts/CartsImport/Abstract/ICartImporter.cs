/*
 * Imports cart lines from a file stream asynchronously into the given cart, scoped by language,
 * customer and contact ids.
 */
namespace CustomerPanel.Data.Infrastructure.Carts.CartsImport.Abstract
{
    using System.IO;
    using System.Threading.Tasks;
    using Response.Concrete;

    public interface ICartImporter
    {
        Task<ImportFromFileStreamResponse> ImportFromFileStream(Stream fileStream, int cartId, int languageId,
            int customerId, int contactId);
    }
}
