/*
 * Parses a CSV file stream synchronously into a single parser response.
 */
namespace CustomerPanel.Data.Infrastructure.Carts.CartsImport.Abstract
{
    using System.IO;
    using Response.Concrete;

    public interface ICsvParser
    {
        ParserResponse Parse(Stream fileStream);
    }
}
