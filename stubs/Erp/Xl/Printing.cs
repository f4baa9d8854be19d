// Stand-in for the ERP XL API (cdn_api): its sessions and its prints. A session is opened by an operator of the ERP data
// (seed "operators", plain passwords) and closed by its handle; a print runs in an open session and writes the object
// (ObiTyp, ObiNumer) through the ERP's print renderer (Erp.Store) to a file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Erp;

namespace cdn_api
{
    internal static class XlPrinting
    {
        private const int ApiVersion = 20182;
        private static readonly HashSet<int> Sessions = new HashSet<int>();
        private static int _lastSession;

        /// <summary>0 and a new session for an operator of the ERP whose password matches; -1 for another API
        /// version, 1 for an unknown operator or a wrong password.</summary>
        public static int Login(XLLoginInfo_20182 info, ref int sessionId)
        {
            if (info.Wersja != ApiVersion)
                return -1;
            if (!Store.Operators().Any(o => string.Equals((string)o["Ident"], info.OpeIdent, StringComparison.OrdinalIgnoreCase)
                && string.Equals((string)o["Password"], info.OpeHaslo, StringComparison.Ordinal)))
                return 1;
            lock (Sessions)
            {
                sessionId = ++_lastSession;
                Sessions.Add(sessionId);
            }
            return 0;
        }

        /// <summary>0 when the session was open (it is closed), else 1.</summary>
        public static int Logout(int sessionId)
        {
            lock (Sessions)
                return Sessions.Remove(sessionId) ? 0 : 1;
        }

        /// <summary>0 and the file in PlikDocelowy when the object is a document of the ERP; else an error number and
        /// Komunikat. Needs an open session and a print to a file.</summary>
        public static int Print(XLWydrukInfo_20182 info)
        {
            lock (Sessions)
                if (Sessions.Count == 0)
                {
                    info.Komunikat = "No open session";
                    return -1;
                }
            if (info.Wersja != ApiVersion || info.DrukujDoPliku != 1)
            {
                info.Komunikat = "Only printing to a file is supported";
                return 2;
            }
            var path = Path.Combine(Path.GetTempPath(), "xl" + Guid.NewGuid().ToString("N") + ".pdf");
            if (!Store.Print(info.ObiTyp, info.ObiNumer, path))
            {
                info.Komunikat = "No document " + info.ObiNumer + " of type " + info.ObiTyp;
                return 3;
            }
            info.PlikDocelowy = path;
            return 0;
        }
    }
}
