/*
 * Abstract base for image repositories. It passes the connection manager to RepositoryBase and
 * leaves loading images, their last-modification data and raw binary data to derived classes.
 */
using CustomerPanel.Data.ObjectModel.BusinessObjects.Image;
using CustomerPanel.Data.Repositories.Interfaces;
using System.Threading.Tasks;
using CustomerPanel.Data.Helpers;

namespace CustomerPanel.Data.Repositories.Base
{
    public abstract class ImageRepositoryBase : RepositoryBase, IImageRepository
    {
		/// <summary>
		/// fromBinary is null when the caller omits it.
		/// </summary>
		public abstract Task<Image> GetImage(int languageId, int binaryDataId, bool? fromBinary = default(bool?));
		public abstract Task<ImageLastMod> GetImageLastMod(int languageId, int binaryDataId, bool? fromBinary = default(bool?));
		public abstract Task<object> GetBinaryData(int languageId, int binaryDataId, bool onlyLastMod, bool? fromBinary);

		protected ImageRepositoryBase(ISqlConnectionManager manager) : base(manager)
        {
        }
    }
}
