/*
 * Defines the WCF contract of a search service. Callers pass an application id, a phrase and a
 * Category, and get back a list of id pairs. The total count and a filtered flag come back through
 * out parameters.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.Runtime.Serialization;

namespace CustomerPanel.IndexServiceInterface
{
    /// <summary>
    /// Only the two DataMember properties are serialized. DataContractSerializer does not run
    /// constructors, so the two-argument constructor serves local code only.
    /// </summary>
    [DataContract]
    public class ResultIds
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public int ResultId { get; set; }

        public ResultIds(int id, int resultId)
        {
            Id = id;
            ResultId = resultId;
        }
    }

    public enum Category
    {
        Products,
        Orders,
        Quotes,
        Inquries,
        Discounts,
        Cart,
        Complaints,
        Payments,
        ArticlesComplaint,
        Delivery,
        ProductsByCode
    }

    [ServiceContract]
    public interface ILuceneIndex
    {
        [OperationContract]
        int SearchTest(string searchText);

        [OperationContract]
        List<ResultIds> Search(string appId, string phrase, Category type, out int total,out bool isFiltered);

        [OperationContract]
        List<ResultIds> SearchWithMerge(string appId, string phrase, Category type, int startIndex, out int total, out bool isFiltered);
    }
}
