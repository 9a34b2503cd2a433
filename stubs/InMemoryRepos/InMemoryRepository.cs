// Stands in for the host's data layer (a database in a real host): entities kept in an in-memory
// list, ids given on add. Changes to a stored entity are kept at once, so SaveChangesAsync and the
// tracking flags change nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FenbeRen.Zero.Core;

namespace InMemoryRepos
{
    public abstract class InMemoryRepository<TEntity> : IRepository<int, TEntity> where TEntity : class
    {
        protected readonly List<TEntity> Items = new List<TEntity>();
        private readonly Func<TEntity, int> _getId;
        private readonly Action<TEntity, int> _setId;

        protected InMemoryRepository(Func<TEntity, int> getId, Action<TEntity, int> setId)
        {
            _getId = getId;
            _setId = setId;
        }

        public Task<TEntity> FindAsync(int id) => Task.FromResult(Items.FirstOrDefault(e => _getId(e) == id));

        public Task AddAsync(TEntity entity, bool saveChanges)
        {
            _setId(entity, Items.Count == 0 ? 1 : Items.Max(_getId) + 1);
            Items.Add(entity);
            return Task.CompletedTask;
        }

        public virtual Task RemoveAsync(TEntity entity, bool saveChanges)
        {
            Items.Remove(entity);
            return Task.CompletedTask;
        }

        public Task SaveChangesAsync() => Task.CompletedTask;
    }
}
