/*
 * Loads the filter states available for a document type. The common type id is converted to a
 * specific value, a query is run through the shared connection manager, and each returned row
 * becomes a DocumentFilterState. Failures are logged and are not thrown to the caller.
 */
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.DocumentFilterState.Abstract;
using CustomerPanel.Data.Infrastructure.DocumentFilterState.Concrete;
using CustomerPanel.Data.Infrastructure.Documents.Abstract;
using CustomerPanel.Data.Infrastructure.Documents.Const.Common;
using CustomerPanel.Data.Repositories.Interfaces;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;

namespace CustomerPanel.Data.Repositories.Base
{
    public class DocumentFilterStateRepository : RepositoryBase, IDocumentFilterStateRepository
    {
        private readonly ICommonDocumentTypeToSpecificTypeConverter _commonDocumentTypeToSpecificTypeConverter;

        public DocumentFilterStateRepository(ISqlConnectionManager manager, ICommonDocumentTypeToSpecificTypeConverter commonDocumentTypeToSpecificTypeConverter) : base(manager)
        {
            _commonDocumentTypeToSpecificTypeConverter = commonDocumentTypeToSpecificTypeConverter;
        }

		/// <summary>
		/// Returns an empty list when the converter finds no matching type. If a row fails part
		/// way, for example with a DFV_Id that int.Parse cannot read, the exception is logged and
		/// the states added so far are returned.
		/// </summary>
		public async Task<IList<IDocumentFilterState>> GetDocumentFilterStates(DocumentTypeId documentTypeId)
        {
            IList<IDocumentFilterState> resultList = new List<IDocumentFilterState>();
            try
            {
                var convertResponse = _commonDocumentTypeToSpecificTypeConverter.ConvertCommonDocumentTypeToSpecificType(documentTypeId);
                if (!convertResponse.EnumFound)
                {
                    return resultList;
                }

				// Only the Set1 result is read. Each row's DFV_Id becomes the state id and
				// DFV_ResourceKey becomes its resource key.
				foreach (var state in (await Manager.Connection.GetDocumentFilterStates(convertResponse.Value, 600)).Set1)
				{
					string stateValue = state["DFV_Id"].ToString();
					string resourceKey = state["DFV_ResourceKey"].ToString();
					var documentFilterState = new DocumentFilterState(int.Parse(stateValue), resourceKey);

					resultList.Add(documentFilterState);
				}
			}
			catch (Exception e)
            {
                Logger.Log(e, true);
            }
            return resultList;
        }
    }
}
