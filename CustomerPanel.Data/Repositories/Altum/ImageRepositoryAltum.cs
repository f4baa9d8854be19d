/*
 * Loads stored image binaries for a language through the inherited connection manager and turns
 * the result into image objects. GetImage and GetImageLastMod both go through GetBinaryData, and
 * each returns null when it gets nothing back.
 */
using System;
using CustomerPanel.Data.ObjectModel.BusinessObjects.Image;
using CustomerPanel.Data.Helpers;
using System.Threading.Tasks;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Const;

namespace CustomerPanel.Data.Repositories.Altum
{
    public class ImageRepositoryAltum : CustomerPanel.Data.Repositories.Base.ImageRepositoryBase
    {
        public ImageRepositoryAltum(ISqlConnectionManager manager)
            : base(manager)
        {

        }

        public async override Task<Image> GetImage(int languageId, int binaryDataId, bool? fromBinary = null)
        {
            // Passing false asks for the full record, which must carry the data, extension, size
            // and LastMod columns read below.
            dynamic binaryResult = await GetBinaryData(languageId, binaryDataId, false, fromBinary);

            if (binaryResult == null)
                return null;

            // LastMod goes through ToString and DateTime.Parse, so its reading depends on the
            // current culture's date format.
            return new Image((byte[])binaryResult["data"], binaryResult["extension"].ToString(), (int)binaryResult["size"], DateTime.Parse(binaryResult["LastMod"].ToString()));
        }

        public async override Task<ImageLastMod> GetImageLastMod(int languageId, int binaryDataId, bool? fromBinary = null)
        {
            dynamic binaryResult = await GetBinaryData(languageId, binaryDataId, true, fromBinary);

            if (binaryResult == null)
                return null;

            // This direct cast needs LastMod to come back as a boxed DateTime.
            return new ImageLastMod((DateTime)binaryResult["LastMod"]);
        }

        public async override Task<object> GetBinaryData(int languageId, int binaryDataId, bool onlyLastMod, bool? fromBinary)
        {
            // Enum.ToObject accepts any integer, so an id with no matching ApplicationLanguage
            // member still reaches the ERP lookup.
            var languageErpId = ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)Enum.ToObject(typeof(ApplicationLanguage), languageId));
            var defaultLanguageErpId = ActiveLanguagesHolder.GetErpIdFromDefaultLanguageId();

            // The last argument, 10 * 60, is the command timeout in seconds (600, ten minutes);
            // both language ids are passed so the default language can serve when the requested
            // one has no data.
            return await Manager.Connection.GetBinaryData(binaryDataId, onlyLastMod, fromBinary, languageErpId,
                defaultLanguageErpId, 10 * 60);
        }
    }
}
