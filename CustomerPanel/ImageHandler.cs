/*
 * Serves a stored image to signed-in users, resized to the requested width and height, and sends a
 * placeholder picture when no id is given, the lookup fails or no image exists.
 * ProcessRequestAsync checks the identity and sizes, then either answers an If-Modified-Since
 * request with 304 when the stored modification time matches, or calls ReturnImage. ReturnImage
 * loads the image, picks the format from its extension, unpacks gzip data for some application
 * types and writes the resized picture with a seven-day private cache.
 */
using CustomerPanel.Data.Repositories.Interfaces;
using CustomerPanel.Data.Security;
using CustomerPanel.Infrastructure;
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using CustomerPanel.Data.Helpers;

namespace CustomerPanel
{
    public class ImageHandler : HttpTaskAsyncHandler
    {
        /// <summary>The largest width and height an image is drawn at; larger requests are cut to it.</summary>
        private const int MaxSize = 2000;

        public override async Task ProcessRequestAsync(HttpContext context)
        {
            var imageRepository = DependencyResolver.Current.GetService<IImageRepository>();

            var identity = IdentityService.GetIdentity();
            // Requests without an authenticated identity return at once with nothing written.
            if (identity == null || !identity.IsAuthenticated)
            {
                return;
            }
            // Sizes default to 75 and are capped at MaxSize: width=3000 gives 2000, and no width
            // gives 75. A non-numeric value makes Convert.ToInt32 throw.
            var width = context.Request.Params["width"] != null ? Math.Min(MaxSize, Convert.ToInt32(context.Request.Params["width"])) : 75;
            var height = context.Request.Params["height"] != null ? Math.Min(MaxSize, Convert.ToInt32(context.Request.Params["height"])) : 75;

            // The id is checked before any repository call, so with no id only the placeholder is
            // sent, at the requested size.
            if (string.IsNullOrEmpty(context.Request.Params["id"]))
            {
                GetNoPhoto(context, width, height);
                return;
            }

            var ifModifiedSince = context.Request.Headers.Get("If-Modified-Since");
            if (string.IsNullOrEmpty(ifModifiedSince))
            {
                await ReturnImage(context, width, height, imageRepository);
            }
            else
            {
                var modified = DateTime.Parse(ifModifiedSince);
                Data.ObjectModel.BusinessObjects.Image.ImageLastMod imageLastMod;
                try
                {
                    // Looks up only the modification time, not the image data; fromBinary is
                    // passed as null when absent and otherwise parsed as a boolean.
                    imageLastMod = await imageRepository.GetImageLastMod(Language.Current, Convert.ToInt32(context.Request.QueryString["id"]),
                        !string.IsNullOrEmpty(context.Request.Params["fromBinary"]) ? Convert.ToBoolean(context.Request.QueryString["fromBinary"]) : (bool?)null);
                }
                catch (Exception ex)
                {
                    // A failed lookup is logged and answered with the placeholder rather than an
                    // error status.
                    Logger.Log(ex, true);
                    GetNoPhoto(context, width, height);
                    return;
                }

                // HTTP dates carry whole seconds, so the stored time is compared without
                // milliseconds; only exact equality gives 304, and any other date sends the full
                // image again.
                if (DateTime.Equals(modified, imageLastMod.ValueWithoutMiliSeconds))
                {
                    // The 304 reply repeats the private seven-day caching so the browser keeps its
                    // copy.
                    context.Response.StatusCode = 304;
                    context.Response.Cache.SetCacheability(HttpCacheability.Private);
                    context.Response.Cache.SetMaxAge(GetCacheTimeSpan());
                }
                else
                {
                    await ReturnImage(context, width, height, imageRepository);
                }
            }
        }

        /// <summary>
        /// Any repository failure or a null image falls back to GetNoPhoto, so the caller always
        /// gets a picture.
        /// </summary>
        private async Task ReturnImage(HttpContext context, int width, int height, IImageRepository imageRepository)
        {
            Data.ObjectModel.BusinessObjects.Image.Image image;
            try
            {
                image = await imageRepository.GetImage(Language.Current, Convert.ToInt32(context.Request.QueryString["id"]),
                    !string.IsNullOrEmpty(context.Request.Params["fromBinary"]) ? Convert.ToBoolean(context.Request.QueryString["fromBinary"]) : (bool?)null);
            }
            catch (Exception ex)
            {
                Logger.Log(ex, true);
                GetNoPhoto(context, width, height);
                return;
            }


            if (image == null)
            {
                GetNoPhoto(context, width, height);
                return;
            }



            ImageFormat imageFormat;
            // Matching is exact and case-sensitive, so any other value, such as an upper-case
            // extension, is served as JPEG.
            switch (image.Extension)
            {
                case "jpg":
                case "jpeg":
                    context.Response.ContentType = "image/jpeg";
                    imageFormat = ImageFormat.Jpeg;
                    break;
                case "gif":
                    context.Response.ContentType = "image/gif";
                    imageFormat = ImageFormat.Gif;
                    break;
                case "bmp":
                    context.Response.ContentType = "image/bmp";
                    imageFormat = ImageFormat.Bmp;
                    break;
                case "png":
                    context.Response.ContentType = "image/png";
                    imageFormat = ImageFormat.Png;
                    break;
                default:
                    context.Response.ContentType = "image/jpeg";
                    imageFormat = ImageFormat.Jpeg;
                    break;
            }

            var binaryData = image.Data;
            var size = Convert.ToInt64(image.Size);

            // Only the application types in this case list check for a gzip header; for other
            // types, and for data not starting with those three bytes, the bytes are resized as
            // stored.
            switch (AppSettings.GetApplicationType)
            {
                case ApplicationType.XL:
                case ApplicationType.Altum:

                    // gzip header
                    if (binaryData.Length > 2 && binaryData[0] == 31 && binaryData[1] == 139 && binaryData[2] == 8)
                    {
                        binaryData = Infrastructure.Helper.Uncompress(binaryData);
                    }

                    break;
            }

            // The picture is re-encoded in the format chosen above, so the content type and the
            // bytes agree.
            Infrastructure.Helper.ResizePicture(new MemoryStream(binaryData, 0, binaryData.Length), width, height).Save(context.Response.OutputStream, imageFormat);

            // Last-Modified comes from the stored time, which the browser later sends back as
            // If-Modified-Since for the comparison in ProcessRequestAsync.
            var lastMod = image.LastMod;
            context.Response.Cache.SetLastModified(lastMod);
            context.Response.Cache.SetCacheability(HttpCacheability.Private);
            context.Response.Cache.SetMaxAge(GetCacheTimeSpan());
        }

        public override bool IsReusable
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Reads the placeholder from the site's content folder, re-encodes it to JPEG in memory,
        /// then resizes and writes it as JPEG like a real image.
        /// </summary>
        private static void GetNoPhoto(HttpContext context, int width, int height)
        {
            var outMemory = new MemoryStream();
            System.Drawing.Image.FromFile(context.Server.MapPath("~/Content/Images/nophoto.jpg")).Save(outMemory, ImageFormat.Jpeg);
            var bytes = outMemory.ToArray();
            Infrastructure.Helper.ResizePicture(new MemoryStream(bytes, 0, bytes.Length), width, height).Save(context.Response.OutputStream, ImageFormat.Jpeg);
        }
        /// <summary>
        /// Seven days, used as max-age for both full replies and 304 replies.
        /// </summary>
        private static TimeSpan GetCacheTimeSpan()
        {
            return new TimeSpan(7, 0, 0, 0);
        }
    }
}
