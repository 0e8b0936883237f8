// Stand-in for WCF RIA Services' client library (not served by any registry): what client and server exchange.
namespace System.ServiceModel.DomainServices
{
    public enum EntityOperationType
    {
        None,
        Insert,
        Update,
        Delete
    }
}

namespace System.ServiceModel.DomainServices.Client
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.ServiceModel.DomainServices;

    [DataContract(Namespace = "DomainServices")]
    public sealed class QueryResult<T>
    {
        [DataMember]
        public IEnumerable<T> RootResults { get; set; }
    }

    [DataContract(Namespace = "DomainServices")]
    public sealed class ChangeSetEntry
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public Entity Entity { get; set; }

        [DataMember]
        public EntityOperationType Operation { get; set; }
    }

    [DataContract(Namespace = "DomainServices")]
    public sealed class DomainServiceFault
    {
        [DataMember]
        public string ErrorMessage { get; set; }
    }
}
