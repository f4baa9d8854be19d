/*
 * Appends log entries to App_Data/log.xml, under the web root or under the application base
 * directory when there is no HTTP context. Each call takes one shared lock, loads the whole file,
 * appends a message or error element with the time, an optional page URL and the content, and
 * saves the file back. If the file had already reached 10000 bytes, the full document, new entry
 * included, is saved to a timestamped backup and log.xml restarts with an empty root. Exceptions
 * are written with their message, stack trace and every nested inner exception.
 */
using System;
using System.Globalization;
using System.IO;
using System.Web;
using System.Xml;

namespace CustomerPanel.Data.Helpers
{
    public static class Logger
    {
        private const string FileName = "log.xml";

        private const string DirectoryName = "App_Data";

        /// <summary>
        /// Serializes every read-modify-write of the log file within this process.
        /// </summary>
        private static readonly object LockObject = new object();

        /// <summary>
        /// Logujemy wiadomość tekstową.
        /// </summary>
        /// <param name="message">Treść wiadomości.</param>
        /// <param name="logPage">Czy dodawać nazwę strony do logu. Jeżeli logownaie odbywa się w obrębie serwisu, to taki log nie ma sensu, ale
        /// dla strony już tak.</param>
        public static void Log(string message, bool logPage = true)
        {
            lock (LockObject)
            {
                string defaultFileName, backupFileName;
                InitializePaths(out defaultFileName, out backupFileName);
                XmlDocument xmlDoc = new XmlDocument();
                XmlNode xmlRoot;
                long fileLength = 0;
                // fileLength stays 0 when the file does not exist yet, so a new log is never
                // rotated on its first write.
                InitialzieXmlDocRootAndSize(out xmlRoot, defaultFileName, xmlDoc, ref fileLength);
                XmlElement xmlElement = xmlDoc.CreateElement("message");
                xmlRoot.AppendChild(xmlElement);
                LogTimeAndPageNameIfPossible(xmlDoc, xmlElement, logPage);
                AddXmlElement(xmlDoc, xmlElement, "content", message);
                SaveToFile(fileLength, xmlDoc, defaultFileName, backupFileName);
            }
        }

        /// <summary>
        /// Logujemy wyjątek
        /// </summary>
        /// <param name="ex">Oryginalny wyjątek.</param>
        /// <param name="logPage">Czy dodawać nazwę strony do logu. Jeżeli logownaie odbywa się w obrębie serwisu, to taki log nie ma sensu, ale
        /// dla strony już tak.</param>
        public static void Log(Exception ex, bool logPage = true)
        {
            lock (LockObject)
            {
                string defaultFileName, backupFileName;
                InitializePaths(out defaultFileName, out backupFileName);
                XmlDocument xmlDoc = new XmlDocument();
                XmlNode xmlRoot;
                long fileLength = 0;
                InitialzieXmlDocRootAndSize(out xmlRoot, defaultFileName, xmlDoc, ref fileLength);
                XmlElement xmlElement = xmlDoc.CreateElement("error");
                xmlRoot.AppendChild(xmlElement);
                LogTimeAndPageNameIfPossible(xmlDoc, xmlElement, logPage);
                AddXmlElement(xmlDoc, xmlElement, "errormessage", ex.Message);
                AddXmlElement(xmlDoc, xmlElement, "errorstack", ex.StackTrace);
                if (ex.InnerException != null)
                {
                    LogInnerException(xmlDoc, xmlElement, ex.InnerException);
                }

                SaveToFile(fileLength, xmlDoc, defaultFileName, backupFileName);
            }
        }

        private static void SaveToFile(long fileLength, XmlDocument xmlDoc, string currentLogFile, string backupFileName)
        {
            // The size is the one measured before this entry was added. For example, a 9999-byte
            // file still receives the new entry, grows past the limit, and is rotated on the next
            // call.
            if (fileLength < 10000)
                xmlDoc.Save(currentLogFile);
            else
            {
                // The backup keeps the old entries plus the new one. Setting IsEmpty to true then
                // removes all children of the root, so log.xml restarts empty under the same root
                // name.
                xmlDoc.Save(backupFileName);
                if (xmlDoc.DocumentElement != null)
                    xmlDoc.DocumentElement.IsEmpty = true;
                xmlDoc.Save(currentLogFile);
            }
        }

        private static void InitialzieXmlDocRootAndSize(out XmlNode xmlRoot, string currentLogFile, XmlDocument xmlDoc, ref long fileLength)
        {
            if (File.Exists(currentLogFile)) // nie chcemy dorzucać do duplikatów - jeżeli nie istniał - tworzymy nowy
            {
                fileLength = new FileInfo(currentLogFile).Length;
                // An existing file that is not well-formed XML makes Load throw, and the exception
                // propagates to the caller.
                xmlDoc.Load(currentLogFile);
                xmlRoot = xmlDoc.DocumentElement;
                if (xmlRoot == null)
                {
                    xmlRoot = xmlDoc.CreateElement("errors");
                    xmlDoc.AppendChild(xmlRoot);
                }
            }
            else
            {
                xmlRoot = xmlDoc.CreateElement("errors");
                xmlDoc.AppendChild(xmlRoot);
            }
        }

        private static void LogTimeAndPageNameIfPossible(XmlDocument xmlDoc, XmlElement xmlElement, bool logPage)
        {
            // The page URL is added only inside a request and when logPage is true. Reading the
            // request can throw outside a live request, so those failures are ignored.
            if (HttpContext.Current != null && logPage)
            {
                try
                {
                    AddXmlElement(xmlDoc, xmlElement, "pagename", HttpContext.Current.Request.RawUrl);
                }
                catch (Exception)
                {
                    // ignored
                }
            }

            // The invariant culture gives the same time format on every server locale.
            AddXmlElement(xmlDoc, xmlElement, "errortime", DateTime.Now.ToString(CultureInfo.InvariantCulture));
        }

        private static void InitializePaths(out string defaultFileName, out string backupFileName)
        {
            // Uses the web application root when a request context exists; otherwise it uses the
            // AppDomain base directory, for example on background threads.
            string directory = Path.Combine(HttpContext.Current != null ? HttpContext.Current.Server.MapPath("~\\") : AppDomain.CurrentDomain.BaseDirectory, DirectoryName);
            if (!Directory.Exists(directory))
                Directory.CreateDirectory(directory);
            defaultFileName = Path.Combine(directory, FileName);
            // The backup name prefixes log.xml with the current local time to the second, written
            // with dots instead of colons.
            backupFileName = string.Format("{0}\\{1:yyyy-MM-dd HH.mm.ss} {2}", directory, DateTime.Now, FileName);
        }

        private static void AddXmlElement(XmlDocument xmlDocument, XmlElement node, string name, string value)
        {
            XmlElement xe = xmlDocument.CreateElement(name);
            // A null value becomes empty text, so the element is still written.
            xe.InnerText = value ?? string.Empty;
            node.AppendChild(xe);
        }

        /// <summary>
        /// Walks down the InnerException chain, nesting each innerException element inside the
        /// previous one.
        /// </summary>
        private static void LogInnerException(XmlDocument xmlDocument, XmlElement parentEceptionElement, Exception ex)
        {
            XmlElement innerExceptionNode = xmlDocument.CreateElement("innerException");
            parentEceptionElement.AppendChild(innerExceptionNode);
            AddXmlElement(xmlDocument, innerExceptionNode, "errormessage", ex.Message);
            AddXmlElement(xmlDocument, innerExceptionNode, "errorstack", ex.StackTrace);
            if (ex.InnerException != null)
            {
                LogInnerException(xmlDocument, innerExceptionNode, ex.InnerException);
            }
        }
    }
}
