/*
 * Prints one document for the signed-in customer through the XL API and returns the value the API
 * leaves in PlikDocelowy. Print reads login and print parameters from the database for that
 * customer, calls Cdnsys().AttachThread, logs in to get a session id, and fills an
 * XLWydrukInfo_20182 record. The record's Procedura and FiltrSQL depend on the document type id,
 * the mode and the language. Print then runs the print and logs out through Logout before it
 * checks the result. Language-specific source, format and print ids come from
 * AppSettings.PrintSettings entries, named by a prefix plus a language suffix.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Web;
using Insight.Database;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Configuration.Abstract;
using CustomerPanel.Data.Infrastructure.Configuration.Concrete;
using CustomerPanel.Data.Infrastructure.Documents.Const.XL;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.Data.Security;
using ComarchApiXLLogin = cdn_api.XLLoginInfo_20182;
using ComarchApiXLPrint = cdn_api.XLWydrukInfo_20182;
using ComarchApi = cdn_api.cdn_api;

namespace CustomerPanel.Data.Repositories.XL
{
    /// <summary>
    /// Each call to Print opens and closes its own XL session; the class keeps no session state
    /// between calls, since the session id lives only in a local variable.
    /// </summary>
    public class PrintRepositoryXL : PrintRepositoryBase
    {
        /// <summary>
        /// Sent as Wersja in both the login and the print records; it matches the 20182 suffix of
        /// the aliased API types, so the constant and the aliases should change together.
        /// </summary>
        private const int ApiVersion = 20182;

        /// <summary>
        /// Both dependencies go straight to the base class; Print reaches the database through the
        /// inherited Manager.
        /// </summary>
        public PrintRepositoryXL(ISqlConnectionManager manager, IConfigurationProvider configurationProvider) : base(manager, configurationProvider)
        {
        }

        /// <summary>
        /// documentMode and language default to 0; with language 0 no settings entry is read, and
        /// with mode 0 the types that check the mode use their mode-0 procedure.
        /// </summary>
        public override async Task<string> Print(int documentTypeId, int documentId, byte documentMode = default(byte), byte language = default(byte))
        {
            // The first argument scopes the parameters to the signed-in customer. Set1 must hold
            // at least one row, because its first row supplies the operator, password, database
            // and key server; Set2 may be empty.
            var data = await Manager.Connection.GetPrintParameters(IdentityService.GetIdentity().CustomerId, (short)documentTypeId, documentId, 600);

            // Called before XLLogin, so it precedes the login, the print and the logout.
            new Cdnsys().AttachThread();
            var sessionId = 0;
            // TrybWsadowy and UtworzWlasnaSesje are set to 1 and Winieta to -1; the password is
            // stored encoded and passes through DecodePassword.DecodeString before it is sent.
            var loginInfo = new ComarchApiXLLogin {
                Wersja = ApiVersion,
                TrybWsadowy = 1,
                UtworzWlasnaSesje = 1,
                Winieta = -1,
                OpeIdent = data.Set1[0].Operator,
                OpeHaslo = DecodePassword.DecodeString(data.Set1[0].Password),
                Baza = data.Set1[0].Database,
                SerwerKlucza = data.Set1[0].KeyServer
            };

            loginInfo.ProgramID = "Comarch B2B";
            // The API log goes to cdnxlapi.log in the site's App_Data folder, resolved through
            // HttpContext.Current, so this call needs a live HTTP context.
            loginInfo.PlikLog = HttpContext.Current.Server.MapPath("~\\App_Data\\") + "cdnxlapi.log";
            // XLLogin fills sessionId by reference, and Logout later uses that same id.
            var retVal = ComarchApi.XLLogin(loginInfo, ref sessionId);

            // Any nonzero return stops the method before printing, with the code placed in the
            // exception message.
            if (retVal != 0) throw new Exception($"Wystąpił błąd w XLLogin o numerze {retVal}");

            // Zrodlo, Format and Wydruk start at 0 and are replaced only in the cases for type
            // 2033, type 9472 and Complaint. Kontekst is 2 only for XlDocumentType.Inquiry and 1
            // for every other type.
            var printInfo = new ComarchApiXLPrint {
                Wersja = ApiVersion,
                Zrodlo = 0,
                Format = 0,
                Wydruk = 0,
                Kontekst = documentTypeId == (int)XlDocumentType.Inquiry ? 2 : 1,
				Urzadzenie = 2
            };

			// isManual matters only with documentMode 0 for types 1529, 2041 and 2045; it stays
			// false when Set2 has no rows.
			bool isManual = false;
			if (data.Set2.Count > 0){
				isManual = Convert.ToBoolean(data.Set2[0].Manual);
			}

            // Shared by the language lookups below; if no settings entry matches, they remain 0
            // and are still copied into printInfo.
            int source = 0;
            int format = 0;
            int print = 0;
            var printSettings = AppSettings.PrintSettings;
            // Each case picks a Procedura and a FiltrSQL; a type id with no matching case leaves
            // both unset and still reaches the print call.
            switch (documentTypeId)
            {
                case 1521:
                    printInfo.Procedura = 2900;
                    printInfo.FiltrSQL = $"(TrN_GIDTyp={documentTypeId} AND TrN_GIDNumer={documentId})";
                    break;
                case 1529:
                    // Reads as (documentMode == 0) == true. Example: mode 0 with isManual false
                    // gives 2902, mode 0 with isManual true gives 2975, mode 2 gives 2895, and any
                    // other mode, such as 1, gives 2903.
                    printInfo.Procedura = documentMode == 0 == true ? (!isManual ? 2902 : 2975) : documentMode == 2 == true ? 2895 : 2903;
                    printInfo.FiltrSQL = $"(TrN_GIDTyp={documentTypeId} AND TrN_GIDNumer={documentId})";
                    break;
                case 2041:
                    // Same shape as type 1529: mode 0 chooses 2911 or 2976 by isManual, mode 2
                    // gives 2896, and any other mode gives 2912.
                    printInfo.Procedura = documentMode == 0 == true ? (!isManual ? 2911 : 2976) : documentMode == 2 == true ? 2896 : 2912;
                    printInfo.FiltrSQL = $"(TrN_GIDTyp={documentTypeId} AND TrN_GIDNumer={documentId})";
                    break;
                case 2045:
                    // Same shape again: mode 0 chooses 2952 or 2939 by isManual, mode 2 gives
                    // 2897, and any other mode gives 2953.
                    printInfo.Procedura = documentMode == 0 == true ? (!isManual ? 2952 : 2939) : documentMode == 2 == true ? 2897 : 2953;
                    printInfo.FiltrSQL = $"(TrN_GIDTyp={documentTypeId} AND TrN_GIDNumer={documentId})";
                    break;
                case 2042:
                    printInfo.Procedura = 2918;
                    printInfo.FiltrSQL = $"(TrN_GIDTyp={documentTypeId} AND TrN_GIDNumer={documentId})";
                    break;
                case 2001:
                    printInfo.Procedura = 2920;
                    printInfo.FiltrSQL = $"(TrN_GIDTyp={documentTypeId} AND TrN_GIDNumer={documentId})";
                    break;
                case 2005:
                    printInfo.Procedura = 2954;
                    printInfo.FiltrSQL = $"(TrN_GIDTyp={documentTypeId} AND TrN_GIDNumer={documentId})";
                    break;
                case 2033:
                    // Any nonzero documentMode picks 2910 and mode 0 picks 2909; isManual plays no
                    // part here.
                    printInfo.Procedura = documentMode != 0 ? 2910 : 2909;
                    printInfo.FiltrSQL = $"(TrN_GIDTyp={documentTypeId} AND TrN_GIDNumer={documentId})";

                    // language selects the suffix of the settings entry: 1 gives FS-pl, 2 FS-en, 4
                    // FS-de and 5 FS-fr. Any other value, including 0 and 3, matches no case and
                    // leaves source, format and print at 0.
                    switch (language)
                    {
                        case 1:

                            // The first entry with this exact name wins, because of the break
                            // after it; within that entry, a repeated field name overwrites the
                            // earlier value. Example: if FS-pl holds SourceId 3 and PrintId 7 but
                            // no FormatId, the print uses Zrodlo 3, Format 0 and Wydruk 7.
                            foreach (var printEntry in printSettings.Prints)
                            {
                                if (printEntry.Name == "FS-pl")
                                {
                                    foreach (var field in printEntry)
                                    {
                                        if (field.Name == "SourceId") source = field.Value;
                                        if (field.Name == "FormatId") format = field.Value;
                                        if (field.Name == "PrintId") print = field.Value;
                                    }

                                    break;
                                }
                            }
                            break;
                        case 2:
                            foreach (var printEntry in printSettings.Prints)
                            {
                                if (printEntry.Name == "FS-en")
                                {
                                    foreach (var field in printEntry)
                                    {
                                        if (field.Name == "SourceId") source = field.Value;
                                        if (field.Name == "FormatId") format = field.Value;
                                        if (field.Name == "PrintId") print = field.Value;
                                    }

                                    break;
                                }
                            }
                            break;
                        case 4:
                            foreach (var printEntry in printSettings.Prints)
                            {
                                if (printEntry.Name == "FS-de")
                                {
                                    foreach (var field in printEntry)
                                    {
                                        if (field.Name == "SourceId") source = field.Value;
                                        if (field.Name == "FormatId") format = field.Value;
                                        if (field.Name == "PrintId") print = field.Value;
                                    }

                                    break;
                                }
                            }
                            break;
                        case 5:
                            foreach (var printEntry in printSettings.Prints)
                            {
                                if (printEntry.Name == "FS-fr")
                                {
                                    foreach (var field in printEntry)
                                    {
                                        if (field.Name == "SourceId") source = field.Value;
                                        if (field.Name == "FormatId") format = field.Value;
                                        if (field.Name == "PrintId") print = field.Value;
                                    }

                                    break;
                                }
                            }
                            break;
                    }

                    // Runs after the language switch, so an unmatched language writes 0 back over
                    // the initial 0.
                    printInfo.Zrodlo = source;
                    printInfo.Format = format;
                    printInfo.Wydruk = print;

                    break;
                case 2034:
                    printInfo.Procedura = 2916;
                    printInfo.FiltrSQL = $"(TrN_GIDTyp={documentTypeId} AND TrN_GIDNumer={documentId})";
                    break;
                case 2037:
                    // Any nonzero documentMode picks 2951 and mode 0 picks 2950.
                    printInfo.Procedura = documentMode != 0 ? 2951 : 2950;
                    printInfo.FiltrSQL = $"(TrN_GIDTyp={documentTypeId} AND TrN_GIDNumer={documentId})";
                    break;
                case 9472:
                    printInfo.Procedura = 9023;
                    // The filter uses the fixed ZaN_GIDTyp 960 rather than documentTypeId, as do
                    // the Inquiry and Quote cases.
                    printInfo.FiltrSQL = $"(ZaN_GIDTyp=960 AND ZaN_GIDNumer={documentId})";

                    // Same lookup as for type 2033 and the same language-to-suffix mapping, but
                    // the entry names carry the ZS prefix.
                    switch (language)
                    {
                        case 1:

                            foreach (var printEntry in printSettings.Prints)
                            {
                                if (printEntry.Name == "ZS-pl")
                                {
                                    foreach (var field in printEntry)
                                    {
                                        if (field.Name == "SourceId") source = field.Value;
                                        if (field.Name == "FormatId") format = field.Value;
                                        if (field.Name == "PrintId") print = field.Value;
                                    }

                                    break;
                                }
                            }
                            break;
                        case 2:
                            foreach (var printEntry in printSettings.Prints)
                            {
                                if (printEntry.Name == "ZS-en")
                                {
                                    foreach (var field in printEntry)
                                    {
                                        if (field.Name == "SourceId") source = field.Value;
                                        if (field.Name == "FormatId") format = field.Value;
                                        if (field.Name == "PrintId") print = field.Value;
                                    }

                                    break;
                                }
                            }
                            break;
                        case 4:
                            foreach (var printEntry in printSettings.Prints)
                            {
                                if (printEntry.Name == "ZS-de")
                                {
                                    foreach (var field in printEntry)
                                    {
                                        if (field.Name == "SourceId") source = field.Value;
                                        if (field.Name == "FormatId") format = field.Value;
                                        if (field.Name == "PrintId") print = field.Value;
                                    }

                                    break;
                                }
                            }
                            break;
                        case 5:
                            foreach (var printEntry in printSettings.Prints)
                            {
                                if (printEntry.Name == "ZS-fr")
                                {
                                    foreach (var field in printEntry)
                                    {
                                        if (field.Name == "SourceId") source = field.Value;
                                        if (field.Name == "FormatId") format = field.Value;
                                        if (field.Name == "PrintId") print = field.Value;
                                    }

                                    break;
                                }
                            }
                            break;
                    }

                    printInfo.Zrodlo = source;
                    printInfo.Format = format;
                    printInfo.Wydruk = print;

                    break;
                // Inquiry, Complaint and Quote are constants whose values must differ from the
                // literal labels in this switch, since C# rejects duplicate case labels.
                case (int)XlDocumentType.Inquiry:
                    printInfo.Procedura = 9021;
                    printInfo.FiltrSQL = $"(ZaN_GIDTyp=960 AND ZaN_GIDNumer={documentId})";
                    break;
                case (int)XlDocumentType.Complaint:
                    printInfo.Procedura = 3200;
                    // Complaint filters on RLN_Typ and RLN_Id, and its language lookup below uses
                    // the RLS prefix.
                    printInfo.FiltrSQL = $"RLN_Typ={documentTypeId} and RLN_Id={documentId}";

                    switch (language)
                    {
                        case 1:

                            foreach (var printEntry in printSettings.Prints)
                            {
                                if (printEntry.Name == "RLS-pl")
                                {
                                    foreach (var field in printEntry)
                                    {
                                        if (field.Name == "SourceId") source = field.Value;
                                        if (field.Name == "FormatId") format = field.Value;
                                        if (field.Name == "PrintId") print = field.Value;
                                    }
                                    break;
                                }
                            }
                            break;
                        case 2:
                            foreach (var printEntry in printSettings.Prints)
                            {
                                if (printEntry.Name == "RLS-en")
                                {
                                    foreach (var field in printEntry)
                                    {
                                        if (field.Name == "SourceId") source = field.Value;
                                        if (field.Name == "FormatId") format = field.Value;
                                        if (field.Name == "PrintId") print = field.Value;
                                    }
                                    break;
                                }
                            }
                            break;
                        case 4:
                            foreach (var printEntry in printSettings.Prints)
                            {
                                if (printEntry.Name == "RLS-de")
                                {
                                    foreach (var field in printEntry)
                                    {
                                        if (field.Name == "SourceId") source = field.Value;
                                        if (field.Name == "FormatId") format = field.Value;
                                        if (field.Name == "PrintId") print = field.Value;
                                    }
                                    break;
                                }
                            }
                            break;
                        case 5:
                            foreach (var printEntry in printSettings.Prints)
                            {
                                if (printEntry.Name == "RLS-fr")
                                {
                                    foreach (var field in printEntry)
                                    {
                                        if (field.Name == "SourceId") source = field.Value;
                                        if (field.Name == "FormatId") format = field.Value;
                                        if (field.Name == "PrintId") print = field.Value;
                                    }
                                    break;
                                }
                            }
                            break;
                    }
                    printInfo.Zrodlo = source;
                    printInfo.Format = format;
                    printInfo.Wydruk = print;
                    break;
                // Shares the RLN filter form with Complaint but takes no language-specific ids, so
                // Zrodlo, Format and Wydruk stay 0.
                case 3585:
                    printInfo.Procedura = 3201;
                    printInfo.FiltrSQL = $"RLN_Typ={documentTypeId} and RLN_Id={documentId}";
                    break;
                case 4700:
                    printInfo.Procedura = 30152;
                    // Filters only by SZN_ID; the type id does not appear in this filter.
                    printInfo.FiltrSQL = $"SZN_ID={documentId}";
                    break;
                case (int)XlDocumentType.Quote:
                    printInfo.Procedura = 9022;
                    printInfo.FiltrSQL = $"(ZaN_GIDTyp=960 AND ZaN_GIDNumer={documentId})";
                    break;
            }

            // Set after the switch for every type, so each branch prints the object type and
            // number the caller passed in, with DrukujDoPliku set to 1.
            printInfo.ObiTyp = documentTypeId;
            printInfo.ObiNumer = documentId;
            printInfo.DrukujDoPliku = 1;
            // On success the API leaves its result in PlikDocelowy, and on failure a message in
            // Komunikat; both are read only after Logout.
            retVal = ComarchApi.XLWykonajPodanyWydruk(printInfo);

            // Logout runs before retVal is checked, so the session is closed after a failed print
            // as well as after a successful one; if Logout itself fails, its exception replaces
            // the print result.
            Logout(sessionId);

            if (retVal == 0) {
                return printInfo.PlikDocelowy;
            }

            throw new Exception($"Wystąpił błąd w XLWykonajPodanyWydruk o numerze {retVal} - {printInfo.Komunikat}");
        }

        /// <summary>
        /// Ends the session opened in Print; a nonzero XLLogout code becomes an exception that
        /// carries that code.
        /// </summary>
        private static void Logout(int sessionId)
        {
            var retVal = ComarchApi.XLLogout(sessionId);

            if (retVal != 0) throw new Exception($"Wystąpił błąd w XLLogOut o numerze {retVal}");
        }

        /// <summary>
        /// Looks up configuration for the signed-in customer by wrapping its CustomerId in a
        /// CustomerIdentifier and awaiting _configurationProvider.
        /// </summary>
        protected override async Task<IReadOnlyDictionary<string, object>> GetConfiguration()
        {
            var identity = IdentityService.GetIdentity();

            return await this._configurationProvider.GetConfiguration(new CustomerIdentifier(identity.CustomerId));
        }
    }    
}
