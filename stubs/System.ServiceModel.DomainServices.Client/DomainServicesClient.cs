// Stand-in for the WCF RIA Services client library, which no registry serves. Each call finishes before it returns.
namespace System.ServiceModel.DomainServices
{
    public enum EntityOperationType { Insert, Update, Delete }
}

namespace System.ServiceModel.DomainServices.Client.ApplicationServices
{
    public abstract class WebContextBase
    {
        protected WebContextBase() { Current = this; }

        public static WebContextBase Current { get; private set; }
    }
}

namespace System.ServiceModel.DomainServices.Client
{
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Configuration;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.ExceptionServices;
    using System.Runtime.Serialization;

    public enum EntityState { Detached, Unmodified, Modified, New, Deleted }

    public enum EntitySetOperations { None, Add, Edit, Remove = 4, All = 7 }

    public sealed class RoundtripOriginalAttribute : Attribute { }

    [DataContract(Namespace = "DomainServices")]
    [KnownType("GetEntityTypes")]
    public abstract class Entity : INotifyPropertyChanged
    {
        private Entity _original;

        public event PropertyChangedEventHandler PropertyChanged;

        public EntityState EntityState { get; internal set; }

        public virtual object GetIdentity() => null;

        protected void RaiseDataMemberChanging(string propertyName)
        {
            if (this.EntityState == EntityState.Unmodified) this._original = (Entity)this.MemberwiseClone();
        }

        protected void RaiseDataMemberChanged(string propertyName)
        {
            if (this.EntityState == EntityState.Unmodified) this.EntityState = EntityState.Modified;
            this.RaisePropertyChanged(propertyName);
        }

        protected void RaisePropertyChanged(string propertyName) => this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        protected void ValidateProperty(string propertyName, object value)
        {
            var editable = this.GetType().GetProperty(propertyName).GetCustomAttribute<EditableAttribute>();
            if (editable?.AllowEdit == false && !(editable.AllowInitialValue && (this.EntityState == EntityState.New || this.EntityState == EntityState.Detached)))
                throw new InvalidOperationException("The property '" + propertyName + "' is read only.");
            Validator.ValidateProperty(value, new ValidationContext(this) { MemberName = propertyName });
        }

        internal void AcceptOrReject(bool reject)
        {
            if (reject && this._original != null)
            {
                this.EntityState = EntityState.Detached;
                foreach (var property in this.GetType().GetProperties().Where(p => p.IsDefined(typeof(DataMemberAttribute))))
                    property.SetValue(this, property.GetValue(this._original));
            }
            this._original = null;
            this.EntityState = EntityState.Unmodified;
        }

        // Mono's WCF reads an entity sent where Entity is declared only when this names its derived types.
        private static IEnumerable<Type> GetEntityTypes() => AppDomain.CurrentDomain.GetAssemblies()
            .Where(a => a.GetReferencedAssemblies().Any(r => r.FullName == typeof(Entity).Assembly.FullName))
            .SelectMany(a => a.GetTypes()).Where(t => t.IsSubclassOf(typeof(Entity)));
    }

    public sealed class EntityKey
    {
        private object[] _keyValues;

        public static EntityKey Create(params object[] keyValues) => new EntityKey { _keyValues = keyValues };

        public override bool Equals(object obj) => obj is EntityKey other && this._keyValues.SequenceEqual(other._keyValues);

        public override int GetHashCode() => this._keyValues.Aggregate(0, (hash, value) => hash * 31 + value.GetHashCode());
    }

    public abstract class EntityContainer
    {
        internal readonly Dictionary<Type, EntitySet> EntitySets = new Dictionary<Type, EntitySet>();

        public EntitySet<TEntity> GetEntitySet<TEntity>() where TEntity : Entity => (EntitySet<TEntity>)this.EntitySets[typeof(TEntity)];

        /// <summary>
        /// The supportedOperations argument is ignored in this stub, so every set accepts Add,
        /// Remove and edits; in WCF RIA Services an entity set throws NotSupportedException for an
        /// operation it does not support.
        /// </summary>
        protected void CreateEntitySet<TEntity>(EntitySetOperations supportedOperations) where TEntity : Entity => this.EntitySets[typeof(TEntity)] = new EntitySet<TEntity>();
    }

    public abstract class EntitySet
    {
        internal readonly List<Entity> Entities = new List<Entity>();
    }

    public sealed class EntitySet<TEntity> : EntitySet, IEnumerable<TEntity> where TEntity : Entity
    {
        public void Add(TEntity entity)
        {
            entity.EntityState = EntityState.New;
            this.Entities.Add(entity);
        }

        public void Remove(TEntity entity)
        {
            if (entity.EntityState != EntityState.New) entity.EntityState = EntityState.Deleted;
            else if (this.Entities.Remove(entity)) entity.EntityState = EntityState.Detached;
        }

        public IEnumerator<TEntity> GetEnumerator() => this.Entities.Where(e => e.EntityState != EntityState.Deleted).Cast<TEntity>().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => this.GetEnumerator();
    }

    public sealed class EntityQuery<TEntity> where TEntity : Entity
    {
        internal string QueryName;

        internal IDictionary<string, object> Parameters;
    }

    public abstract class DomainContext
    {
        private readonly DomainClient _domainClient;

        private EntityContainer _entityContainer;

        protected DomainContext(DomainClient domainClient) { this._domainClient = domainClient; }

        public EntityContainer EntityContainer => this._entityContainer ?? (this._entityContainer = this.CreateEntityContainer());

        private IEnumerable<Entity> Changed => this.EntityContainer.EntitySets.Values.SelectMany(s => s.Entities).Where(e => e.EntityState != EntityState.Unmodified);

        public bool HasChanges => this.Changed.Any();

        protected abstract EntityContainer CreateEntityContainer();

        protected void ValidateMethod(string methodName, IDictionary<string, object> parameters)
        {
            foreach (var parameter in this.GetType().GetMethod(methodName).GetParameters())
                Validator.ValidateValue(parameters[parameter.Name], new ValidationContext(this) { MemberName = parameter.Name }, parameter.GetCustomAttributes<ValidationAttribute>());
        }

        protected EntityQuery<TEntity> CreateQuery<TEntity>(string queryName, IDictionary<string, object> parameters, bool hasSideEffects, bool isComposable) where TEntity : Entity
            => new EntityQuery<TEntity> { QueryName = queryName, Parameters = parameters };

        public void Load<TEntity>(EntityQuery<TEntity> query) where TEntity : Entity
        {
            var entities = this.EntityContainer.GetEntitySet<TEntity>().Entities;
            var result = (QueryResult<TEntity>)this._domainClient.Invoke(query.QueryName, query.Parameters?.Values.ToArray() ?? new object[0]);
            foreach (var entity in result.RootResults.Where(r => !entities.Any(e => Equals(e.GetIdentity(), r.GetIdentity()))))
            {
                entity.EntityState = EntityState.Unmodified;
                entities.Add(entity);
            }
        }

        /// <summary>
        /// In this stub a refused submit throws the service's FaultException straight out of this
        /// call, and the acceptance below is then skipped, so the changes stay pending; the
        /// library's SubmitChanges instead reports the failure on the SubmitOperation it returns.
        /// </summary>
        public void SubmitChanges()
        {
            this._domainClient.Invoke("SubmitChanges", this.Changed.Select(e => new ChangeSetEntry
            {
                Entity = e,
                Operation = e.EntityState == EntityState.New ? EntityOperationType.Insert : e.EntityState == EntityState.Deleted ? EntityOperationType.Delete : EntityOperationType.Update
            }).ToList());
            this.AcceptOrReject(EntityState.Deleted, false);
        }

        public void RejectChanges() => this.AcceptOrReject(EntityState.New, true);

        private void AcceptOrReject(EntityState dropped, bool reject)
        {
            foreach (var entities in this.EntityContainer.EntitySets.Values.Select(s => s.Entities))
                foreach (var entity in entities.ToList())
                    if (entity.EntityState != dropped) entity.AcceptOrReject(reject);
                    else if (entities.Remove(entity)) entity.EntityState = EntityState.Detached;
        }
    }

    public abstract class DomainClient
    {
        public abstract object Invoke(string operationName, params object[] parameters);
    }

    // A relative service URI resolves against the appSettings value BaseAddress, as Silverlight's against the page's.
    public sealed class WebDomainClient<TContract> : DomainClient where TContract : class
    {
        private readonly TContract _channel;

        public WebDomainClient(Uri serviceUri)
        {
            if (!serviceUri.IsAbsoluteUri) serviceUri = new Uri(new Uri(ConfigurationManager.AppSettings["BaseAddress"]), serviceUri);
            this._channel = new ChannelFactory<TContract>(new BasicHttpBinding(), new EndpointAddress(serviceUri)).CreateChannel();
        }

        public override object Invoke(string operationName, params object[] parameters)
        {
            try
            {
                var asyncResult = typeof(TContract).GetMethod("Begin" + operationName).Invoke(this._channel, parameters.Concat(new object[2]).ToArray());
                return typeof(TContract).GetMethod("End" + operationName).Invoke(this._channel, new[] { asyncResult });
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }

    [DataContract(Namespace = "DomainServices")]
    public sealed class QueryResult<T>
    {
        [DataMember] public IEnumerable<T> RootResults { get; set; }
    }

    [DataContract(Namespace = "DomainServices")]
    public sealed class ChangeSetEntry
    {
        [DataMember] public Entity Entity { get; set; }

        [DataMember] public EntityOperationType Operation { get; set; }
    }

    [DataContract(Namespace = "DomainServices")]
    public sealed class DomainServiceFault
    {
        [DataMember] public string ErrorMessage { get; set; }
    }
}
