/*
 * Loads the language rows from the shared connection and turns each row of the first result set
 * into a LanguageObject keyed by the ApplicationLanguage enum. GetActiveLanguages fetches the
 * results, then GetLanguageObjectsFromDataSet walks Set1 and hands every row to
 * GetLanguageObjectFromDataRow, which reads the columns and appends to the caller's list.
 */
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Languages.Const;
using CustomerPanel.Data.Infrastructure.Languages.Object;
using CustomerPanel.Data.Repositories.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CustomerPanel.Data.Repositories.Base
{
    public class LanguagesRepository : RepositoryBase, ILanguagesRepository
    {
        public LanguagesRepository(ISqlConnectionManager sqlConnectionManager) : base(sqlConnectionManager)
        {
        }

        /// <summary>
        /// commandTimeout defaults to 600 and is handed unchanged to the connection call, so a
        /// caller passing null passes null on.
        /// </summary>
        public async Task<IList<LanguageObject>> GetActiveLanguages(int? commandTimeout = 600 )
        {
            var result = await Manager.Connection.GetActiveLanguages(commandTimeout);
            IList<LanguageObject> languageObjects = new List<LanguageObject>();
            GetLanguageObjectsFromDataSet(result, languageObjects);
            return languageObjects;
        }

        private static void GetLanguageObjectsFromDataSet(Insight.Database.Results<dynamic> results,
            IList<LanguageObject> languageObjects)
        {
            // Rows are appended in the order the query returns them, one LanguageObject per parsed
            // row.
            foreach (var item in results.Set1) GetLanguageObjectFromDataRow(languageObjects, item);
        }

        private static void GetLanguageObjectFromDataRow(IList<LanguageObject> languageObjects, dynamic item)
        {
            int id = (int)item["CpL_Id"];
            int? erpId = (int?)item["CpL_ErpId"];
            string name = item["CpL_Name"].ToString();
            string code = item["CpL_Code"].ToString();
            bool isDefault = IsDefault(item);
            bool isActive = IsLanguageActive(item);

            // The id is parsed from its numeric text, so this succeeds for any value within the
            // enum's underlying type, named member or not.
            if (Enum.TryParse(id.ToString(), out ApplicationLanguage langId))
            {
                var languageObject = new LanguageObject(langId, name, erpId, code, isDefault);
                languageObjects.Add(languageObject);
            }
        }

        private static dynamic IsDefault(dynamic item)
        {
            return (bool)item["CpL_IsDefault"];
        }

        private static dynamic IsLanguageActive(dynamic item)
        {
            return (bool)item["Cpl_IsActive"];
        }
    }
}
