// Stand-in for WCF RIA Services' client library (not served by any registry): entities and their change tracking.
namespace System.ServiceModel.DomainServices.Client
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Runtime.Serialization;

    public enum EntityState
    {
        Detached,
        Unmodified,
        Modified,
        New,
        Deleted
    }

    /// <summary>
    /// Marks a member whose original value goes back to the server with an update.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class RoundtripOriginalAttribute : Attribute
    {
    }

    [DataContract(Namespace = "DomainServices")]
    [KnownType("GetEntityTypes")]
    public abstract class Entity : INotifyPropertyChanged
    {
        private EntityState _entityState;

        private Entity _original;

        public event PropertyChangedEventHandler PropertyChanged;

        public EntityState EntityState
        {
            get { return this._entityState; }
            internal set { this._entityState = value; }
        }

        public virtual object GetIdentity()
        {
            return null;
        }

        protected void RaiseDataMemberChanging(string propertyName)
        {
            if (this._entityState == EntityState.Unmodified)
            {
                this._original = (Entity)this.MemberwiseClone();
            }
        }

        protected void RaiseDataMemberChanged(string propertyName)
        {
            if (this._entityState == EntityState.Unmodified)
            {
                this._entityState = EntityState.Modified;
            }
            this.RaisePropertyChanged(propertyName);
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void ValidateProperty(string propertyName, object value)
        {
            var editable = (EditableAttribute)Attribute.GetCustomAttribute(this.GetType().GetProperty(propertyName), typeof(EditableAttribute));
            if (editable != null && !editable.AllowEdit
                && !(editable.AllowInitialValue && (this._entityState == EntityState.New || this._entityState == EntityState.Detached)))
            {
                throw new InvalidOperationException("The property '" + propertyName + "' is read only.");
            }
            Validator.ValidateProperty(value, new ValidationContext(this) { MemberName = propertyName });
        }

        /// <summary>
        /// Makes the entity unmodified, first putting back its original values when <paramref name="reject"/> is set.
        /// </summary>
        internal void AcceptOrReject(bool reject)
        {
            var original = this._original;
            this._original = null;
            if (reject && original != null)
            {
                this._entityState = EntityState.Detached;
                foreach (var property in this.GetType().GetProperties().Where(p => Attribute.IsDefined(p, typeof(DataMemberAttribute))))
                {
                    property.SetValue(this, property.GetValue(original));
                }
            }
            this._entityState = EntityState.Unmodified;
        }

        // Mono's WCF reads a derived entity sent where Entity is declared only when the base names its known types.
        private static IEnumerable<Type> GetEntityTypes()
        {
            var name = typeof(Entity).Assembly.GetName().Name;
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a.GetReferencedAssemblies().Any(r => r.Name == name))
                .SelectMany(a => a.GetTypes())
                .Where(t => t.IsSubclassOf(typeof(Entity)) && !t.IsAbstract);
        }
    }

    /// <summary>
    /// An entity's identity: equal when all its key values are equal.
    /// </summary>
    public sealed class EntityKey
    {
        private readonly object[] _keyValues;

        private EntityKey(object[] keyValues)
        {
            this._keyValues = keyValues;
        }

        public static EntityKey Create(params object[] keyValues)
        {
            return new EntityKey(keyValues);
        }

        public override bool Equals(object obj)
        {
            return obj is EntityKey other && this._keyValues.SequenceEqual(other._keyValues);
        }

        public override int GetHashCode()
        {
            return this._keyValues.Aggregate(17, (hash, value) => hash * 31 + (value?.GetHashCode() ?? 0));
        }
    }
}
