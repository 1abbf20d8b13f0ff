/*
 * Generic data-access contract for entity classes that have a public parameterless constructor.
 * Reads take an ISpecification (filter, paging, includes, ordering) and can project through
 * expression trees. Writes add, update or delete single items, batches, or the entities a
 * specification matches, and separate calls handle transactions and named save points. The
 * contract is disposable both synchronously and asynchronously. Every member takes a
 * CancellationToken except SelectMethod and GetIncludeEvaluator, which are also the only
 * synchronous ones.
 */
namespace Privivio.Data
{
    using Privivio.Data.Attributes;
    using Privivio.Data.Models;
    using Privivio.Data.Querying;
#pragma warning disable CA1711 // Identifiers should not have incorrect suffix
    [PrivivioDataServiceAttribute(true)]
    public interface IDao : IAsyncDisposable, IDisposable
#pragma warning restore CA1711 // Identifiers should not have incorrect suffix
    {
        /// <summary>
        /// The method expression receives an IQueryable&lt;TSelect&gt; and picks the final
        /// operation itself; for example, q =&gt; q.Count() makes TReturn an int.
        /// </summary>
        TReturn SelectMethod<T, TSelect, TReturn>(ISpecification<T> spec,
            System.Linq.Expressions.Expression<Func<T, TSelect>> mapper,
            System.Linq.Expressions.Expression<Func<IQueryable<TSelect>, TReturn>> method)
            where T : class, IEntity, new();

        Task<T> AddAsync<T>(T entity, CancellationToken cancellationToken = default)
            where T : class, IEntity, new();

        /// <summary>
        /// Unlike the single-entity overload, the batch overload returns no entities.
        /// </summary>
        Task AddAsync<T>(IEnumerable<T> entities, CancellationToken cancellationToken = default)
            where T : class, IEntity, new();

        Task<bool> AnyAsync<T>(ISpecification<T> spec, CancellationToken cancellationToken = default)
            where T : class, IEntity, new();

        Task<int> CountAsync<T>(ISpecification<T> spec, CancellationToken cancellationToken = default)
            where T : class, IEntity, new();

        Task DeleteAsync<T>(ISpecification<T> spec, CancellationToken cancellationToken = default)
            where T : class, IEntity, new();
        Task DeleteByIdAsync<T>(string id, CancellationToken cancellationToken = default)
            where T : class, IEntity, new();
        /// <summary>
        /// Ids are strings, matching the type of IEntity.Id.
        /// </summary>
        Task DeleteByIdAsync<T>(IEnumerable<string> ids, CancellationToken cancellationToken = default)
            where T : class, IEntity, new();

        Task<T> FirstOrDefaultAsync<T>(ISpecification<T> spec, CancellationToken cancellationToken = default)
            where T : class, IEntity, new();

        Task<T> GetByIdAsync<T>(string id, CancellationToken cancellationToken = default)
            where T : class, IEntity, new();

        /// <summary>
        /// Needs only class and IEntity, not new(), which matches the constraint of
        /// IIncludeEvaluator&lt;T&gt; itself.
        /// </summary>
        IIncludeEvaluator<T> GetIncludeEvaluator<T>() where T : class, IEntity;

        Task<IReadOnlyList<T>> ListAllAsync<T>(CancellationToken cancellationToken = default)
            where T : class, IEntity, new();

        Task<IReadOnlyList<T>> ListAsync<T>(ISpecification<T> spec, CancellationToken cancellationToken = default)
            where T : class, IEntity, new();

        /// <summary>
        /// The projection is an expression tree rather than a delegate, so a query provider can
        /// inspect and translate it instead of only invoking it.
        /// </summary>
        Task<IReadOnlyList<TSelect>> SelectAllAsync<T, TSelect>(
            System.Linq.Expressions.Expression<Func<T, TSelect>> mapper,
            CancellationToken cancellationToken = default)
            where T : class, IEntity, new();

        Task<IReadOnlyList<TSelect>> SelectAsync<T, TSelect>(ISpecification<T> spec,
            System.Linq.Expressions.Expression<Func<T, TSelect>> mapper, CancellationToken cancellationToken = default)
            where T : class, IEntity, new();

        /// <summary>
        /// Returns IAsyncEnumerable, so callers can use await foreach to take items one at a time
        /// rather than as a completed list.
        /// </summary>
        IAsyncEnumerable<TSelect> SelectAsAsyncEnumerable<T, TSelect>(
            ISpecification<T> spec,
            System.Linq.Expressions.Expression<Func<T, TSelect>> mapper,
            CancellationToken cancellationToken = default)
            where T : class, IEntity, new();

        Task<TSelect> SelectByIdAsync<T, TSelect>(string id, System.Linq.Expressions.Expression<Func<T, TSelect>> mapper, CancellationToken cancellationToken = default)
           where T : class, IEntity, new();

        Task<TSelect> SelectFirstOrDefaultAsync<T, TSelect>(ISpecification<T> spec,
            System.Linq.Expressions.Expression<Func<T, TSelect>> mapper, CancellationToken cancellationToken = default)
            where T : class, IEntity, new();

        Task<TSelect> MinAsync<T, TSelect>(
            ISpecification<T> spec,
            System.Linq.Expressions.Expression<Func<T, TSelect>> fieldSelector,
            CancellationToken cancellationToken = default)
            where T : class, IEntity, new();

        Task<TSelect> MaxAsync<T, TSelect>(
            ISpecification<T> spec,
            System.Linq.Expressions.Expression<Func<T, TSelect>> fieldSelector,
            CancellationToken cancellationToken = default)
            where T : class, IEntity, new();

        /// <summary>
        /// Takes a key expression and a mapper over IGrouping&lt;TKey, T&gt;, which is the same
        /// shape as GroupByMapper in ISelectGroupByMapper. For example, the mapper g =&gt;
        /// g.Count() gives one count per key.
        /// </summary>
        Task<IReadOnlyList<TSelect>> SelectGroupBy<T, TKey, TSelect>(
            ISpecification<T> spec,
            System.Linq.Expressions.Expression<Func<T, TKey>> groupBy,
            System.Linq.Expressions.Expression<Func<IGrouping<TKey, T>, TSelect>> mapper,
            CancellationToken cancellationToken = default)
            where T : class, IEntity, new();
        /// <summary>
        /// Each transaction step is its own call, so the caller decides their order; save points
        /// are addressed by the name string.
        /// </summary>
        Task TransactionBegin(CancellationToken cancellationToken = default);
        Task TransactionCommit(CancellationToken cancellationToken = default);
        Task TransactionMakeSavePoint(string name, CancellationToken cancellationToken = default);
        Task TransactionRemoveSavePoint(string name, CancellationToken cancellationToken = default);
        Task TransactionRollback(CancellationToken cancellationToken = default);
        Task TransactionRollbackToSavePoint(string name, CancellationToken cancellationToken = default);
        Task UpdateAsync<T>(T entity, CancellationToken cancellationToken = default) where T : class, IEntity, new();

        Task UpdateAsync<T>(IEnumerable<T> entities, CancellationToken cancellationToken = default) where T : class, IEntity, new();
        /// <summary>
        /// The updater is an Action&lt;T&gt; delegate, not an expression tree, so it cannot be
        /// inspected the way the projection arguments can.
        /// </summary>
        Task UpdateAsync<T>(ISpecification<T> spec, Action<T> updater, CancellationToken cancellationToken = default) where T : class, IEntity, new();

        /// <summary>
        /// Both sides must be entity classes with parameterless constructors here, while IJoinQuery
        /// itself constrains only T2.
        /// </summary>
        Task<IReadOnlyList<TFinal>> EvaluateJoinQuery<T1, T2, TKey, TSelect, TFinal>(
            IJoinQuery<T1, T2, TKey, TSelect, TFinal> joinQuery, CancellationToken cancellationToken = default)
            where T1 : class, IEntity, new()
            where T2 : class, IEntity, new();
    }
}
