/*
 * Builds a hash string from a company string and a worker string.
 */
namespace CustomerPanel.Data.Infrastructure.HashGenerator.Abstract
{
    public interface IHashGenerator
    {
        string GenerateHash(string company, string worker);
    }
}
