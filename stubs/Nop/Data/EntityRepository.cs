// Stand-in for nopCommerce: Nop.Data.EntityRepository<TEntity>, kept in memory.

using System.Linq.Expressions;
using Nop.Core;

namespace Nop.Data;

/// <summary>
/// Represents the entity repository; the entries live in memory for the lifetime of the instance
/// </summary>
/// <typeparam name="TEntity">Entity type</typeparam>
public partial class EntityRepository<TEntity> : IRepository<TEntity> where TEntity : BaseEntity
{
    #region Fields

    protected readonly List<TEntity> _entities = new();
    protected readonly object _lock = new();
    protected int _lastId;

    #endregion

    #region Utilities

    /// <summary>
    /// Add the entity entry under the lock, giving it the next identifier (identifiers are never reused)
    /// </summary>
    /// <param name="entity">Entity entry</param>
    protected virtual void AddEntity(TEntity entity)
    {
        ArgumentNullException.ThrowIfNull(entity);

        if (_entities.Contains(entity))
            return;

        _lastId = Math.Max(_lastId, _entities.Count == 0 ? 0 : _entities.Max(e => e.Id)) + 1;
        entity.Id = _lastId;
        _entities.Add(entity);
    }

    #endregion

    #region Methods

    /// <summary>
    /// Gets a table (a snapshot of the entries)
    /// </summary>
    public virtual IQueryable<TEntity> Table
    {
        get
        {
            lock (_lock)
                return _entities.ToList().AsQueryable();
        }
    }

    /// <summary>
    /// Get the entity entry
    /// </summary>
    /// <param name="id">Entity entry identifier</param>
    /// <returns>The entity entry; null when none</returns>
    public virtual Task<TEntity> GetByIdAsync(int? id)
    {
        if (!id.HasValue || id.Value == 0)
            return Task.FromResult<TEntity>(null);

        lock (_lock)
            return Task.FromResult(_entities.FirstOrDefault(e => e.Id == id.Value));
    }

    /// <summary>
    /// Get entity entries by identifiers
    /// </summary>
    /// <param name="ids">Entity entry identifiers</param>
    /// <returns>The entity entries, in the order of the identifiers</returns>
    public virtual Task<IList<TEntity>> GetByIdsAsync(IList<int> ids)
    {
        if (ids == null || !ids.Any())
            return Task.FromResult<IList<TEntity>>(new List<TEntity>());

        lock (_lock)
        {
            var byId = _entities.Where(e => ids.Contains(e.Id)).ToDictionary(e => e.Id);
            IList<TEntity> result = ids.Where(byId.ContainsKey).Select(id => byId[id]).ToList();
            return Task.FromResult(result);
        }
    }

    /// <summary>
    /// Get all entity entries
    /// </summary>
    /// <param name="func">Function to select entries</param>
    /// <returns>The entity entries</returns>
    public virtual Task<IList<TEntity>> GetAllAsync(Func<IQueryable<TEntity>, IQueryable<TEntity>> func = null)
    {
        var query = Table;
        if (func != null)
            query = func(query);

        IList<TEntity> result = query.ToList();
        return Task.FromResult(result);
    }

    /// <summary>
    /// Insert the entity entry
    /// </summary>
    /// <param name="entity">Entity entry</param>
    /// <param name="publishEvent">Whether to publish event notification</param>
    public virtual Task InsertAsync(TEntity entity, bool publishEvent = true)
    {
        lock (_lock)
            AddEntity(entity);

        return Task.CompletedTask;
    }

    /// <summary>
    /// Insert entity entries
    /// </summary>
    /// <param name="entities">Entity entries</param>
    /// <param name="publishEvent">Whether to publish event notification</param>
    public virtual Task InsertAsync(IList<TEntity> entities, bool publishEvent = true)
    {
        ArgumentNullException.ThrowIfNull(entities);

        lock (_lock)
            foreach (var entity in entities)
                AddEntity(entity);

        return Task.CompletedTask;
    }

    /// <summary>
    /// Update the entity entry
    /// </summary>
    /// <param name="entity">Entity entry</param>
    /// <param name="publishEvent">Whether to publish event notification</param>
    public virtual Task UpdateAsync(TEntity entity, bool publishEvent = true)
    {
        ArgumentNullException.ThrowIfNull(entity);

        return UpdateAsync(new List<TEntity> { entity }, publishEvent);
    }

    /// <summary>
    /// Update entity entries
    /// </summary>
    /// <param name="entities">Entity entries</param>
    /// <param name="publishEvent">Whether to publish event notification</param>
    public virtual Task UpdateAsync(IList<TEntity> entities, bool publishEvent = true)
    {
        ArgumentNullException.ThrowIfNull(entities);

        lock (_lock)
        {
            foreach (var entity in entities)
            {
                var index = _entities.FindIndex(e => e.Id == entity.Id);
                if (index >= 0)
                    _entities[index] = entity;
            }
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Delete the entity entry
    /// </summary>
    /// <param name="entity">Entity entry</param>
    /// <param name="publishEvent">Whether to publish event notification</param>
    public virtual Task DeleteAsync(TEntity entity, bool publishEvent = true)
    {
        ArgumentNullException.ThrowIfNull(entity);

        return DeleteAsync(new List<TEntity> { entity }, publishEvent);
    }

    /// <summary>
    /// Delete entity entries
    /// </summary>
    /// <param name="entities">Entity entries</param>
    /// <param name="publishEvent">Whether to publish event notification</param>
    public virtual Task DeleteAsync(IList<TEntity> entities, bool publishEvent = true)
    {
        ArgumentNullException.ThrowIfNull(entities);

        var ids = entities.Select(e => e.Id).ToHashSet();
        lock (_lock)
            _entities.RemoveAll(e => ids.Contains(e.Id));

        return Task.CompletedTask;
    }

    /// <summary>
    /// Delete entity entries by the passed predicate
    /// </summary>
    /// <param name="predicate">A function to test each element for a condition</param>
    /// <returns>The number of deleted records</returns>
    public virtual Task<int> DeleteAsync(Expression<Func<TEntity, bool>> predicate)
    {
        ArgumentNullException.ThrowIfNull(predicate);

        var match = predicate.Compile();
        lock (_lock)
            return Task.FromResult(_entities.RemoveAll(e => match(e)));
    }

    #endregion
}
