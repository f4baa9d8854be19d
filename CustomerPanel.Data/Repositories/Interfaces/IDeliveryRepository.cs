/*
 * Provides package data access: a filtered, paged list, states by language, and paged details of
 * one package, all asynchronous.
 */
namespace CustomerPanel.Data.Repositories.Interfaces
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public interface IDeliveryRepository
    {
        /// <summary>
        /// Takes the same getFilter, updateFilter and controlDate switches as the complaint and
        /// inquiry lists.
        /// </summary>
        Task<dynamic> GetPackageList(byte languageId, int customerId, int contactId, string document,
            int stateId, DateTime dateFrom, DateTime dateTo, int skip, int take, bool getFilter, bool updateFilter, bool controlDate);

        Task<IEnumerable<dynamic>> GetStates(byte languageId);
        Task<dynamic> GetPackageDetails(byte languageId, int customerId, int packageId, int skip, int take);
    }
}
