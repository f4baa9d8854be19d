/*
 * Serves a stored attachment after a chain of checks: the user must be signed in, and the
 * customerData query value is URL-decoded, decrypted and decoded into a response. That response's
 * attachment id must match the "id" query value and pass the validator. The file is then loaded
 * from the repository and its content type is picked from the extension. Gzip data is unpacked,
 * and the bytes are written with a length header for image types or an attachment header for other
 * types. Any failed check or exception logs a reason and redirects to the site root.
 */
using System;
using System.Drawing.Imaging;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Attachments.Abstract;
using CustomerPanel.Data.Repositories.Interfaces;
using CustomerPanel.Data.Security;
using CustomerPanel.Infrastructure;
using Image = CustomerPanel.Data.ObjectModel.BusinessObjects.Image.Image;

namespace CustomerPanel
{
    public class FileHandler : HttpTaskAsyncHandler
    {
        /// <summary>
        /// Set by the extension switch for JPEG, GIF, BMP and PNG only; other extensions leave it
        /// null. IsReusable is false, so no other request sees the value.
        /// </summary>
        private ImageFormat _imageFormat;
        private readonly IGetAttachmentHashDecoder _getAttachmentHashDecoder;
        private readonly IGetAttachmentsDataValidator _getAttachmentsDataValidator;
        private readonly IImageRepository _imageRepository;

        /// <summary>
        /// ASP.NET creates handlers through a parameterless constructor, so services come from the
        /// MVC dependency resolver here.
        /// </summary>
        public FileHandler()
        {
            _getAttachmentHashDecoder = DependencyResolver.Current.GetService<IGetAttachmentHashDecoder>();

            _getAttachmentsDataValidator = DependencyResolver.Current.GetService<IGetAttachmentsDataValidator>();

            _imageRepository = DependencyResolver.Current.GetService<IImageRepository>();
        }

        public override async Task ProcessRequestAsync(HttpContext context)
        {
            try
            {
                // Each check that fails redirects and returns before any file bytes are written.
                if (!IdentityService.GetIdentity().IsAuthenticated)
                {
                    RedirectToMainPage(context, "User is not authenticated");
                    return;
                }

                var applicationType = AppSettings.GetApplicationType;
                if (context.Request.QueryString["customerData"] == null)
                {
                    RedirectToMainPage(context, "Empty customerData");
                    return;
                }

                // The query value is URL-decoded with '+' restored, then decrypted, then decoded
                // into a response that carries the attachment id.
                var decodedHash = CryptoHelper.Decrypt(DecodeHashFromRequest(context));

                var decodedResponse = _getAttachmentHashDecoder.DecodeHash(decodedHash);

                // This ties the encrypted customerData to one attachment, so the same value cannot
                // fetch a file under a different id.
                if (IsAttachmentIdsDifferent(context, decodedResponse))
                {
                    RedirectToMainPage(context, "Different attachment Id");
                    return;
                }

                if (!_getAttachmentsDataValidator.IsValid(decodedResponse).Success)
                {
                    RedirectToMainPage(context, "Invalid Customer");
                    return;
                }

                var fromBinary = !String.IsNullOrEmpty(context.Request.Params["fromBinary"])
                    && Convert.ToBoolean(context.Request.QueryString["fromBinary"]);

                var applicationLanguage = Language.Current;
                // Non-numeric text makes Convert throw, and the catch below turns that into a
                // redirect.
                var imageId = Convert.ToInt32(context.Request.QueryString["id"]);

                // Passes null when fromBinary is absent or empty and the parsed flag otherwise;
                // text other than true or false throws a FormatException. Presence is tested in
                // Params, but the value is read from QueryString.
                var image = await _imageRepository.GetImage(applicationLanguage, imageId, !String.IsNullOrEmpty(context.Request.Params["fromBinary"]) ? (bool?)Convert.ToBoolean(context.Request.QueryString["fromBinary"]) : null);

                var data = image.Data;
                var contentType = "application/octet-stream";
                // Only the last three characters are used, so "jpeg" maps by "peg", "html" by
                // "tml" and "docx" by "ocx". A shorter extension is used whole.
                var extension = image.Extension.Substring(Math.Max(0, image.Extension.Length - 3));
                // The match is case-sensitive and every branch, default included, sets
                // contentType. For example "PDF" gets application/x-unknown and "js" (used whole)
                // does too. Markup and script extensions are sent as octet-stream, not as a text
                // type.
                switch (extension)
                {
                    case "htm":
                    case "tml":
                    case "asp":
                    case "spx":
                    case "xml":
                        contentType = "application/octet-stream";
                        break;
                    case "txt":
                    case "ini":
                    case "log":
                        contentType = "text/plain";
                        break;
                    case "jpg":
                    case "peg":
                        contentType = "image/JPEG";
                        _imageFormat = ImageFormat.Jpeg;
                        break;
                    case "gif":
                        contentType = "image/gif";
                        _imageFormat = ImageFormat.Gif;
                        break;
                    case "bmp":
                        contentType = "image/bmp";
                        _imageFormat = ImageFormat.Bmp;
                        break;
                    case "png":
                        contentType = "image/png";
                        _imageFormat = ImageFormat.Png;
                        break;
                    case "tif":
                        contentType = "image/tiff";
                        break;
                    case "doc":
                    case "ocx":
                        contentType = "Application/msword";
                        break;
                    case "xls":
                    case "lsx":
                        contentType = "Application/x-msexcel";
                        break;
                    case "pdf":
                        contentType = "Application/pdf";
                        break;
                    case "ppt":
                    case "pps":
                        contentType = "Application/vnd.ms-powerpoint";
                        break;
                    case "zip":
                        contentType = "application/x-zip-compressed";
                        break;
                    case "rar":
                        contentType = "application/rar";
                        break;
                    default:
                        contentType = "application/x-unknown";
                        break;
                }

                var fileLegth = Convert.ToInt64(image.Size);

                // Bytes 31, 139, 8 are the gzip signature with the deflate method. Data with fewer
                // than three bytes is not compressed.
                if (data.Length > 2 && data[0] == 31 && data[1] == 139 && data[2] == 8)
                    data = Helper.Uncompress(data);

                // Image types get a length taken from the data after any unpacking. They carry no
                // disposition header, so the browser may show them inline.
                if (extension == "png" || extension == "jpg" || extension == "peg" || extension == "bmp" ||
                    extension == "gif"
                    || extension == "tif")
                {
                    context.Response.AppendHeader("Content-Length", Convert.ToString(data.Length));
                }
                else
                {
                    // UrlEncode returns null for a missing FileName, and then no header is added.
                    // It also turns spaces into '+', which Replace turns back; a literal '+' is
                    // encoded as %2B and stays unchanged.
                    string encodedString = HttpUtility.UrlEncode(context.Request.QueryString["FileName"]);
                    if (encodedString != null)
                    {
                        context.Response.AppendHeader("Content-Disposition",
                            "attachment; FileName*=utf-8''" + encodedString.Replace("+", " "));
                    }
                }

                // nosniff stops browsers from guessing a type other than the one declared, which
                // matters most for the markup types sent as octet-stream.
                context.Response.AppendHeader("X-Content-Type-Options", "nosniff");
                context.Response.ContentEncoding = System.Text.Encoding.Default;
                context.Response.ContentType = contentType;
                context.Response.BinaryWrite(data);
            }
            catch (Exception ex)
            {
                RedirectToMainPage(context, "Exception");

                Logger.Log(ex, true);
            }
        }

        private static bool IsAttachmentIdsDifferent
        (HttpContext context, IGetAttachmentHashDecodeResponse decodeResponse)
        {
            // Compares as text, so an id of "007" does not match an attachment id of 7 and leads
            // to a redirect.
            return decodeResponse.AttachmentId.ToString() != context.Request.QueryString["id"];
        }

        private static string DecodeHashFromRequest(HttpContext context)
        {
            // URL decoding turns '+' into a space, so spaces are turned back into '+' before
            // decryption.
            return HttpUtility.UrlDecode(context.Request.QueryString["customerData"]).Replace(' ', '+');
        }

        private static void RedirectToMainPage(HttpContext context, string reason)
        {
            Logger.Log("[File Handler] " + reason, true);
            context.Response.Redirect("~/");
        }

        /// <summary>
        /// Builds an Image from the first row of the second result set, reading its data,
        /// extension, size and LastMod columns. An empty set throws on the index.
        /// </summary>
        private Image PrepareImageFromResult(Insight.Database.Results<dynamic, dynamic, dynamic> response)
        {
            dynamic imageEntity = response.Set2[0];

            return new Image((byte[]) imageEntity["data"], imageEntity["extension"].ToString(), (int) imageEntity["size"],
                (DateTime) imageEntity["LastMod"]);
        }

        /// <summary>
        /// False gives each request a new instance, so the _imageFormat field is never shared
        /// between requests.
        /// </summary>
        public override bool IsReusable => false;
    }
}
