using System.Threading.Tasks;

namespace FenbeRen.Zero.Core
{
    /// <summary>
    /// Storage of one kind of entity, handed in by the host.
    /// </summary>
    public interface IRepository<TKey, TEntity> where TEntity : class
    {
        /// <summary>
        /// Null when no entity has that id.
        /// </summary>
        Task<TEntity?> FindAsync(TKey id);

        Task AddAsync(TEntity entity, bool saveChanges);

        Task RemoveAsync(TEntity entity, bool saveChanges);

        Task SaveChangesAsync();
    }
}
