/*
 * Loads a stored image, or only its modification time, for an application language, with both
 * paths going through one query keyed by the ERP language id.
 */
using System;
using System.Threading.Tasks;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Const;
using CustomerPanel.Data.ObjectModel.BusinessObjects.Image;
using CustomerPanel.Data.Repositories.Base;

namespace CustomerPanel.Data.Repositories.XL
{
    public class ImageRepositoryXL : ImageRepositoryBase
    {
        public ImageRepositoryXL(ISqlConnectionManager manager) : base(manager)
        {
        }
        
        public override async Task<Image> GetImage(int languageId, int binaryDataId, bool? fromBinary = null)
        {
            // Passing false for onlyLastMod asks for the full row, which the constructor below
            // reads for data, extension, size and LastMod.
            var binaryDataResult = await GetBinaryData(languageId, binaryDataId, false, fromBinary);

            // A null result means no record matched, and callers get null rather than an
            // exception.
            if (binaryDataResult == null)
            {
                return null;
            }

            return new Image(
                (byte[])binaryDataResult["data"],
                (binaryDataResult["extension"]).ToString(),
                (int)binaryDataResult["size"],
                (DateTime)binaryDataResult["LastMod"]);
        }
        
        public override async Task<ImageLastMod> GetImageLastMod(int languageId, int binaryDataId, bool? fromBinary = null)
        {
            // Passing true asks only for the modification time, which is the single field read
            // below.
            var binaryDataResult = await GetBinaryData(languageId, binaryDataId, true, fromBinary);

            if (binaryDataResult == null)
            {
                return null;
            }

            return new ImageLastMod((DateTime)binaryDataResult["LastMod"]);
        }

        public override async Task<dynamic> GetBinaryData(int languageId, int binaryDataId, bool onlyLastMod, bool? fromBinary)
        {
            // The integer id is cast to ApplicationLanguage and translated to the ERP language id
            // that the query uses.
            var erpLanguageId = ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage) languageId);
            return await Manager.Connection.GetBinaryData(binaryDataid:binaryDataId, onlyLastMod: onlyLastMod, erpLanguageId: erpLanguageId);
        }
    }
}
