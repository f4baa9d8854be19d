// Stand-in for the ERP XL API (cdn_api): the functions the panel calls. Each returns 0 on success or an error number.
// The print functions are in Printing.cs, the order functions in XlOrders.cs.
using System;

namespace cdn_api
{
    public static class cdn_api
    {
        /// <summary>Opens a session; on success sessionId holds its handle.</summary>
        public static int XLLogin(XLLoginInfo_20182 info, ref int sessionId)
        {
            // A session on a database the ERP has loaded (the order functions) or the print operator's session.
            return Erp.ErpStore.Find(info.Baza) != null ? XlOrders.Login(info, ref sessionId) : XlPrinting.Login(info, ref sessionId);
        }

        /// <summary>Closes the session opened by XLLogin.</summary>
        public static int XLLogout(int sessionId)
        {
            return XlOrders.Logout(sessionId) == 0 ? 0 : XlPrinting.Logout(sessionId);
        }

        /// <summary>Runs the print described by info; fills PlikDocelowy (the file written) or Komunikat (the error).</summary>
        public static int XLWykonajPodanyWydruk(XLWydrukInfo_20182 info)
        {
            return XlPrinting.Print(info);
        }

        /// <summary>Adds an attribute (class and value) to the object given by GIDTyp, GIDNumer and GIDLp.</summary>
        public static int XLDodajAtrybut(int sessionId, XLAtrybutInfo_20182 info)
        {
            return XlOrders.AddAttribute(sessionId, info);
        }

        /// <summary>Creates an order header; documentId receives the handle of the open document, info its GID.</summary>
        public static int XLNowyDokumentZam(int sessionId, ref int documentId, XLDokumentZamNagInfo_20182 info)
        {
            return XlOrders.NewOrder(sessionId, ref documentId, info);
        }

        /// <summary>Adds a line to the open order; info receives the line's GID.</summary>
        public static int XLDodajPozycjeZam(int documentId, XLDokumentZamElemInfo_20182 info)
        {
            return XlOrders.AddLine(documentId, info);
        }

        /// <summary>Closes the open order in the mode given by TrybZamkniecia.</summary>
        public static int XLZamknijDokumentZam(int documentId, XLZamkniecieDokumentuZamInfo_20182 info)
        {
            return XlOrders.Close(documentId, info);
        }
    }
}
