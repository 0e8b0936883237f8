// Stand-in for WCF RIA Services' client library (not served by any registry): the entity sets of a DomainContext.
namespace System.ServiceModel.DomainServices.Client
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    [Flags]
    public enum EntitySetOperations
    {
        None = 0,
        Add = 1,
        Edit = 2,
        Remove = 4,
        All = Add | Edit | Remove
    }

    public abstract class EntityContainer
    {
        private readonly Dictionary<Type, EntitySet> _entitySets = new Dictionary<Type, EntitySet>();

        internal IEnumerable<EntitySet> EntitySets
        {
            get { return this._entitySets.Values; }
        }

        public EntitySet<TEntity> GetEntitySet<TEntity>() where TEntity : Entity
        {
            return (EntitySet<TEntity>)this._entitySets[typeof(TEntity)];
        }

        protected void CreateEntitySet<TEntity>(EntitySetOperations supportedOperations) where TEntity : Entity
        {
            this._entitySets[typeof(TEntity)] = new EntitySet<TEntity>();
        }
    }

    public abstract class EntitySet
    {
        /// <summary>
        /// The entities of the set, those marked deleted until their deletion is submitted or rejected.
        /// </summary>
        internal readonly List<Entity> Entities = new List<Entity>();

        /// <summary>
        /// Adds each loaded entity whose identity the set does not hold yet; a held one is kept as it is.
        /// </summary>
        internal IEnumerable<Entity> Merge(IEnumerable<Entity> loaded)
        {
            var merged = new List<Entity>();
            foreach (var entity in loaded)
            {
                var held = this.Entities.FirstOrDefault(e => Equals(e.GetIdentity(), entity.GetIdentity()));
                if (held == null)
                {
                    entity.EntityState = EntityState.Unmodified;
                    this.Entities.Add(held = entity);
                }
                merged.Add(held);
            }
            return merged;
        }

        /// <summary>
        /// Detaches the entities in the <paramref name="dropped"/> state and makes the others unmodified.
        /// </summary>
        internal void AcceptOrReject(EntityState dropped, bool reject)
        {
            foreach (var entity in this.Entities.ToList())
            {
                if (entity.EntityState == dropped)
                {
                    this.Entities.Remove(entity);
                    entity.EntityState = EntityState.Detached;
                }
                else
                {
                    entity.AcceptOrReject(reject);
                }
            }
        }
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
            if (entity.EntityState == EntityState.New)
            {
                this.Entities.Remove(entity);
                entity.EntityState = EntityState.Detached;
            }
            else
            {
                entity.EntityState = EntityState.Deleted;
            }
        }

        public IEnumerator<TEntity> GetEnumerator()
        {
            return this.Entities.Where(e => e.EntityState != EntityState.Deleted).Cast<TEntity>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
