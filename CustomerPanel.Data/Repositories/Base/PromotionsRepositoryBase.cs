/*
 * Shared base for promotion repositories. It passes the connection manager to RepositoryBase,
 * keeps a configuration provider for derived classes, and implements the time-window check itself.
 * Listing promotions, loading details and reading configuration are left to subclasses. The date
 * check reads the clock on each call and keeps no state of its own.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Model;
using CustomerPanel.Data.Repositories.Interfaces;
using CustomerPanel.Data.Infrastructure.Configuration.Abstract;

namespace CustomerPanel.Data.Repositories.Base
{
    public abstract class PromotionsRepositoryBase : RepositoryBase, IPromotionsRepository
    {
        /// <summary>
        /// Stored for derived classes only; nothing in this base class reads it.
        /// </summary>
        protected readonly IConfigurationProvider _configurationProvider;

        public PromotionsRepositoryBase(
            ISqlConnectionManager manager,
            IConfigurationProvider configurationProvider) 
            : base(manager)
        {
            _configurationProvider = configurationProvider;
        }

        #region Public Method


        /// <summary>
        /// Returns true when the promotion is outside its active window, despite the name. For a
        /// non-cyclic promotion only the start is compared, so an end date already in the past
        /// still gives false.
        /// </summary>
        public bool IsCyclic(int cyclic, DateTime dateFrom, DateTime dateTo)
        {
            bool isOutsideWindow = false;
            // For a cyclic promotion only the time of day matters: with 08:00 to 16:00, a call at
            // 17:30 on any date gives true. A window that crosses midnight, such as 22:00 to
            // 02:00, is active from its start to midnight and from midnight to its end.
            if (cyclic > 0)
            {
                // Both bounds are inclusive: with 08:00 to 16:00, a call at exactly 16:00 gives
                // false.
                isOutsideWindow = !(DateTime.Now.TimeOfDay >= dateFrom.TimeOfDay && DateTime.Now.TimeOfDay <= dateTo.TimeOfDay);
                // This runs after the plain check and replaces its result whenever the start time
                // of day is later than the end time.
                if (dateFrom.TimeOfDay > dateTo.TimeOfDay)
                    isOutsideWindow = !(DateTime.Now.TimeOfDay >= dateFrom.TimeOfDay || DateTime.Now.TimeOfDay <= dateTo.TimeOfDay);
            }
            // This applies to any cyclic value, so a start date in the future gives true even when
            // the time of day falls inside the window.
            if(dateFrom>DateTime.Now)
            {
                isOutsideWindow = true;
            }
            return isOutsideWindow;
        }
        #endregion

        #region Abstract Methods

        public abstract Task<object> GetPromotionList(
            byte languageId,
            int customerId,
            int contactId,
            string searchText,
            int skip,
            int take,
            bool getFilter,
            bool updateFilter);

        public abstract Task<object> GetPromotionDetails(
            byte languageId,
            int customerId,
            int promotionId,
            int groupId,
            string filter,
            bool isNameFiltered,
            bool isCodeFiltered,
            bool isProducerFiltered,
            bool isDescriptionFiltered,
            bool isBrandFiltered,
            int brandId,
            int warehouseId,
            bool onlyAvailable,
            bool filterInGroup,
            List<Feature> features,
            List<Feature> attributes,
            int skip,
            int? take,
            bool getFilter,
            bool updateFilter);

        /// <summary>
        /// Protected hook for subclasses; no member of this class calls it.
        /// </summary>
        protected abstract Task<IReadOnlyDictionary<string, object>> GetConfiguration();

        #endregion
    }
}
