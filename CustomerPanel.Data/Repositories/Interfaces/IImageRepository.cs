/*
 * Reads images by language and binary data id, either in full or as last-modified info only;
 * fromBinary is optional in the first two calls but required, though nullable, in GetBinaryData.
 */
namespace CustomerPanel.Data.Repositories.Interfaces
{
    using System.Threading.Tasks;
    using ObjectModel.BusinessObjects.Image;

    public interface IImageRepository
    {
        Task<Image> GetImage(int languageId, int binaryDataId, bool? fromBinary = null);
        Task<ImageLastMod> GetImageLastMod(int languageId, int binaryDataId, bool? fromBinary = null);
        Task<object> GetBinaryData(int languageId, int binaryDataId, bool onlyLastMod, bool? fromBinary);
    }
}
