// Stand-in for WCF RIA Services' client library (not served by any registry): loading and submitting through a
// DomainClient. Each operation finishes before it returns: there is no UI thread here to call back on.
namespace System.ServiceModel.DomainServices.Client
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Configuration;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.ExceptionServices;
    using System.ServiceModel.DomainServices;

    public abstract class DomainContext
    {
        private readonly DomainClient _domainClient;

        private EntityContainer _entityContainer;

        protected DomainContext(DomainClient domainClient)
        {
            this._domainClient = domainClient;
        }

        public EntityContainer EntityContainer
        {
            get { return this._entityContainer ?? (this._entityContainer = this.CreateEntityContainer()); }
        }

        public bool HasChanges
        {
            get { return this.EntityContainer.EntitySets.SelectMany(s => s.Entities).Any(e => e.EntityState != EntityState.Unmodified); }
        }

        protected abstract EntityContainer CreateEntityContainer();

        /// <summary>
        /// Validates the parameters of a method of this context against their validation attributes.
        /// </summary>
        protected void ValidateMethod(string methodName, IDictionary<string, object> parameters)
        {
            foreach (var parameter in this.GetType().GetMethod(methodName).GetParameters())
            {
                Validator.ValidateValue(parameters[parameter.Name], new ValidationContext(this) { MemberName = parameter.Name }, parameter.GetCustomAttributes<ValidationAttribute>());
            }
        }

        protected EntityQuery<TEntity> CreateQuery<TEntity>(string queryName, IDictionary<string, object> parameters, bool hasSideEffects, bool isComposable) where TEntity : Entity
        {
            return new EntityQuery<TEntity>(queryName, parameters);
        }

        /// <summary>
        /// Runs the query on the server and merges its results into the entity set; returns the set's entities for them.
        /// </summary>
        public IEnumerable<TEntity> Load<TEntity>(EntityQuery<TEntity> query) where TEntity : Entity
        {
            var result = (QueryResult<TEntity>)this._domainClient.Invoke(query.QueryName, query.Parameters?.Values.ToArray() ?? new object[0]);
            return this.EntityContainer.GetEntitySet<TEntity>().Merge(result.RootResults).Cast<TEntity>().ToList();
        }

        /// <summary>
        /// Sends every insert, update and delete to the server. When the server refuses, its
        /// FaultException&lt;DomainServiceFault&gt; reaches the caller and the changes stay pending.
        /// </summary>
        public void SubmitChanges()
        {
            var changeSet = this.EntityContainer.EntitySets.SelectMany(s => s.Entities)
                .Where(e => e.EntityState != EntityState.Unmodified)
                .Select((e, i) => new ChangeSetEntry
                {
                    Id = i,
                    Entity = e,
                    Operation = e.EntityState == EntityState.New ? EntityOperationType.Insert
                        : e.EntityState == EntityState.Deleted ? EntityOperationType.Delete : EntityOperationType.Update
                })
                .ToList();
            this._domainClient.Invoke("SubmitChanges", changeSet);
            this.AcceptOrReject(EntityState.Deleted, false);
        }

        public void RejectChanges()
        {
            this.AcceptOrReject(EntityState.New, true);
        }

        private void AcceptOrReject(EntityState dropped, bool reject)
        {
            foreach (var entitySet in this.EntityContainer.EntitySets)
            {
                entitySet.AcceptOrReject(dropped, reject);
            }
        }
    }

    public sealed class EntityQuery<TEntity> where TEntity : Entity
    {
        internal EntityQuery(string queryName, IDictionary<string, object> parameters)
        {
            this.QueryName = queryName;
            this.Parameters = parameters;
        }

        public string QueryName { get; }

        public IDictionary<string, object> Parameters { get; }
    }

    public abstract class DomainClient
    {
        /// <summary>
        /// Calls the service operation of that name and returns its result.
        /// </summary>
        public abstract object Invoke(string operationName, params object[] parameters);
    }

    /// <summary>
    /// Calls a RIA service over WCF with BasicHttpBinding, through the Begin/End pairs of its contract.
    /// A relative service URI resolves against the appSettings value "BaseAddress", as Silverlight
    /// resolves it against the page's address.
    /// </summary>
    public sealed class WebDomainClient<TContract> : DomainClient where TContract : class
    {
        private readonly TContract _channel;

        public WebDomainClient(Uri serviceUri)
        {
            if (!serviceUri.IsAbsoluteUri)
            {
                serviceUri = new Uri(new Uri(ConfigurationManager.AppSettings["BaseAddress"]), serviceUri);
            }
            this._channel = new ChannelFactory<TContract>(new BasicHttpBinding(), new EndpointAddress(serviceUri)).CreateChannel();
        }

        public override object Invoke(string operationName, params object[] parameters)
        {
            try
            {
                var asyncResult = typeof(TContract).GetMethod("Begin" + operationName).Invoke(this._channel, parameters.Concat(new object[] { null, null }).ToArray());
                return typeof(TContract).GetMethod("End" + operationName).Invoke(this._channel, new[] { asyncResult });
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}
