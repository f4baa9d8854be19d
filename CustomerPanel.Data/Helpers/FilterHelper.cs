using System.Collections.Generic;
using System.Configuration;
using System.ServiceModel;
using CustomerPanel.IndexServiceInterface;

namespace CustomerPanel.Data.Helpers
{
    /// <summary>
    /// Client of the search index service (ILuceneIndex). The endpoint is the client endpoint
    /// "LuceneIndex" of Web.config; the application id sent with each search is the appSetting
    /// LuceneAppId. isFiltered tells whether the phrase was searched, so "filtered and no ids"
    /// means nothing was found.
    /// </summary>
    public static class FilterHelper
    {
        private const string EndpointName = "LuceneIndex";

        private static readonly object FactoryLock = new object();

        private static ChannelFactory<ILuceneIndex> _factory;

        public static List<ResultIds> SearchLucene(string phrase, Category type, out int total, out bool isFiltered)
        {
            var channel = CreateChannel();
            try
            {
                var ids = channel.Search(AppId, phrase, type, out total, out isFiltered);
                ((IClientChannel)channel).Close();
                return ids;
            }
            catch
            {
                ((IClientChannel)channel).Abort();
                throw;
            }
        }

        public static List<ResultIds> SearchLucene(string phrase, Category type, int startIndex, out int total, out bool isFiltered)
        {
            var channel = CreateChannel();
            try
            {
                var ids = channel.SearchWithMerge(AppId, phrase, type, startIndex, out total, out isFiltered);
                ((IClientChannel)channel).Close();
                return ids;
            }
            catch
            {
                ((IClientChannel)channel).Abort();
                throw;
            }
        }

        private static string AppId
        {
            get { return ConfigurationManager.AppSettings["LuceneAppId"]; }
        }

        private static ILuceneIndex CreateChannel()
        {
            lock (FactoryLock)
            {
                if (_factory == null)
                    _factory = new ChannelFactory<ILuceneIndex>(EndpointName);
                return _factory.CreateChannel();
            }
        }
    }
}
