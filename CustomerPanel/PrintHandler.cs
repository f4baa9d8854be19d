/*
 * Has IPrintRepository produce a document as a PDF file, streams it to the browser as a download,
 * then deletes it. ProcessRequestAsync sets the culture, has Validate parse pageId and documentId
 * into fields, resolves the document mode and type, and sends the file in chunks. Any exception
 * ends in LogException, which logs the message and returns a short page. Request and Response are
 * kept in fields for Validate and LogException, so each request needs its own handler instance.
 */
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Repositories.Interfaces;
using CustomerPanel.Infrastructure;
using CustomerPanel.Resources;
using Insight.Database;
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Web.Mvc;

namespace CustomerPanel
{
    public class PrintHandler : HttpTaskAsyncHandler
    {
        /// <summary>
        /// Set by Validate for the current request; read when choosing the document type and
        /// printing.
        /// </summary>
        private int _documentId;
        private byte _pageId;

        private HttpRequest Request;
        private HttpResponse Response;

        public override async Task ProcessRequestAsync(HttpContext context)
        {
            Request = context.Request;
            Response = context.Response;

            // Runs before Validate and before the print call reads Language.Current, using the
            // _culture cookie or the browser's languages.
            CultureHelper.SetCultureFromRequest(Request.Cookies["_culture"], Request.UserLanguages);

            if (!Validate())
            {
                Response.StatusCode = 404;
                Response.StatusDescription = "File not found";
                return;
            }

            try
            {
                // documentMode defaults to 0; a non-numeric value or one outside 0–255 makes
                // Byte.Parse throw, which ends in LogException.
                byte documentMode = string.IsNullOrEmpty(Request.Params["documentMode"]) ? (byte)0 : Byte.Parse(Request.Params["documentMode"]);

                // Without an explicit documentTypeId, the type is derived from the page id.
                int documentTypeId = string.IsNullOrEmpty(Request.Params["documentTypeId"])
                    ? Document.GetDocumentTypeId(_pageId, true)
                    : Convert.ToInt32(Request.Params["documentTypeId"]);

                string fileName =
                    await DependencyResolver.Current.GetService<IPrintRepository>().Print(documentTypeId, _documentId, documentMode, Language.Current);

                // When the returned path has no file, the request ends with an empty response.
                if (!File.Exists(fileName))
                {
                    return;
                }

                byte[] fileBytes = File.ReadAllBytes(fileName);

                Response.ContentEncoding = Encoding.Default;
                Response.ContentType = "application/pdf";
                Response.AppendHeader("Content-Length", Convert.ToString(fileBytes.Length));

                var fileNameWithExtension = Path.GetFileName(fileName);

                // IE 7 and 8 get a quoted, URL-encoded plain filename and a fixed past Expires
                // header; all other browsers get the UTF-8 filename* form and a two-minute expiry.
                if ((Request.Browser.Browser == "IE"))
                {
                    if (Request.Browser.Version == "7.0" || Request.Browser.Version == "8.0")
                    {
                        Response.AppendHeader("Expires", "Sun, 17 Dec 1989 07:30:00 GMT");
                        Response.AppendHeader("Content-Disposition",
                            "attachment; filename=\"" + HttpUtility.UrlEncode(fileNameWithExtension) + "\"");
                    }
                    else
                    {
                        Response.AppendHeader("Content-Disposition",
                            "attachment; filename*=utf-8''" + HttpUtility.UrlEncode(fileNameWithExtension));
                        Response.Cache.SetExpires(DateTime.UtcNow.AddMinutes(2));
                    }
                }
                else
                {
                    Response.AppendHeader("Content-Disposition",
                        "attachment; filename*=utf-8''" + HttpUtility.UrlEncode(fileNameWithExtension));
                    Response.Cache.SetExpires(DateTime.UtcNow.AddMinutes(2));
                }

                // With buffering off, each Flush below sends its chunk at once.
                Response.BufferOutput = false;

                using (Stream stream = new MemoryStream(fileBytes))
                {
                    long bytesToRead = stream.Length;

                    // Sends 1024 bytes at a time and stops early if the client disconnects; a
                    // 2500-byte file goes out as 1024, 1024 and 452 bytes.
                    while ((bytesToRead > 0) && Response.IsClientConnected)
                    {
                        if (Response.IsClientConnected)
                        {
                            int length = bytesToRead < 1024 ? stream.Read(fileBytes, 0, (int)bytesToRead) : stream.Read(fileBytes, 0, 1024);
                            Response.OutputStream.Write(fileBytes, 0, length);
                            Response.Flush();
                            bytesToRead = bytesToRead - length;
                        }
                    }

                    Response.Flush();
                }

                // Deletion follows the loop, also when the client disconnected midway.
                File.Delete(fileName);

                Response.End();
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
        }

        /// <summary>
        /// Appends the exception message to print.log in the site root, then writes a page that
        /// shows "Print failed" and goes back in history after two seconds.
        /// </summary>
        void LogException(Exception ex)
        {
            StreamWriter sw = new StreamWriter(HttpContext.Current.Server.MapPath(@"~\") + @"print.log", true);
            sw.WriteLine(ex.Message);
            sw.Flush();
            sw.Close();

            Response.Write(
                    "<html><body> <div style=\"margin-left: auto; margin-right: auto; padding-top: 30px; font-size: 24px; width: 250px; font-family: Segoe UI, Helvetica, Arial, sans-serif; color:#006293\">Print failed</div><script>var timer = setTimeout(function() {history.go(-1);}, 2000);</script></body></html>");
        }

        /// <summary>
        /// Resets both ids, then succeeds only when both parameters are present and parse; pageId
        /// must fit a byte, so "300" fails and gives a 404.
        /// </summary>
        private bool Validate()
        {
            _pageId = 0;
            _documentId = 0;


            string pageIdString = Request.Params["pageId"];
            string documentIdString = Request.Params["documentId"];

            if (string.IsNullOrEmpty(pageIdString) || string.IsNullOrEmpty(documentIdString))
            {
                return false;
            }

            return byte.TryParse(pageIdString, out _pageId) && int.TryParse(documentIdString, out _documentId);

        }


        public override bool IsReusable
        {
            get { return false; }
        }

    }
}
