/*
 * Wraps one Entity Framework Core context to add, read, update, delete and join entities. Filtered
 * reads start from Query, and the calling method then adds a projection, an aggregate or grouping
 * before the query runs. Each write method saves at once, so several writes form one atomic unit
 * only between TransactionBegin and TransactionCommit. The savepoint methods dereference the
 * current transaction, so they need TransactionBegin first. Chained joins run through Join, which
 * calls itself by reflection for each child query. Disposing this object disposes the context.
 */
using Microsoft.EntityFrameworkCore;
using Privivio.Data.Extents;
using Privivio.Data.Models;
using Privivio.Data.Querying;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Privivio.Data;

/// <summary>
/// The data-access object over an Entity Framework Core context.
/// </summary>
public class Dao<TContext> : IDao<TContext> where TContext : DbContext, IDaoContext
{
    /// <summary>
    /// This object takes over the context: Dispose and DisposeAsync dispose it, so nothing may use
    /// the context afterwards.
    /// </summary>
    public Dao(TContext context)
    {
        Context = context;
    }

    /// <inheritdoc/>
    public TContext Context { get; }

    /// <summary>
    /// Each call starts from the whole set and a new IncludeEvaluator, and SpecificationEvaluator
    /// shapes it with the specification. The result has not run yet, so callers extend it with
    /// Select, aggregates or grouping, and all of that runs as one database query.
    /// </summary>
    private IQueryable<T> Query<T>(ISpecification<T> spec) where T : class, IEntity, new()
        => SpecificationEvaluator<T>.GetQuery(Context.Set<T>(), spec, GetIncludeEvaluator<T>());

    /// <inheritdoc/>
    public IIncludeEvaluator<T> GetIncludeEvaluator<T>() where T : class, IEntity => new IncludeEvaluator<T>();

    /// <inheritdoc/>
    public async Task<T> AddAsync<T>(T entity, CancellationToken cancellationToken = default) where T : class, IEntity, new()
    {
        // The entity is tracked as added and saved at once, and the same instance is returned with
        // any values the save wrote back to it.
        await Context.Set<T>().AddAsync(entity, cancellationToken);
        await Context.SaveChangesAsync(cancellationToken);
        return entity;
    }

    /// <inheritdoc/>
    public async Task AddAsync<T>(IEnumerable<T> entities, CancellationToken cancellationToken = default) where T : class, IEntity, new()
    {
        // All entities are tracked first, so a single SaveChangesAsync writes them together.
        await Context.Set<T>().AddRangeAsync(entities, cancellationToken);
        await Context.SaveChangesAsync(cancellationToken);
    }

    /// <inheritdoc/>
    public Task<bool> AnyAsync<T>(ISpecification<T> spec, CancellationToken cancellationToken = default) where T : class, IEntity, new()
        => Query(spec).AnyAsync(cancellationToken);

    /// <inheritdoc/>
    public Task<int> CountAsync<T>(ISpecification<T> spec, CancellationToken cancellationToken = default) where T : class, IEntity, new()
        => Query(spec).CountAsync(cancellationToken);

    /// <inheritdoc/>
    public async Task DeleteAsync<T>(ISpecification<T> spec, CancellationToken cancellationToken = default) where T : class, IEntity, new()
    {
        // Matching rows are read and tracked so that RemoveRange can mark them deleted, and one
        // save then deletes them all. When nothing matches, the save has nothing to write.
        Context.Set<T>().RemoveRange(await Query(spec).ToListAsync(cancellationToken));
        await Context.SaveChangesAsync(cancellationToken);
    }

    /// <inheritdoc/>
    public Task DeleteByIdAsync<T>(string id, CancellationToken cancellationToken = default) where T : class, IEntity, new()
        => this.DeleteAsync<T>(id, cancellationToken);

    /// <inheritdoc/>
    public Task DeleteByIdAsync<T>(IEnumerable<string> ids, CancellationToken cancellationToken = default) where T : class, IEntity, new()
        => this.DeleteAsync<T>(ids, cancellationToken);

    /// <inheritdoc/>
    public async Task<T> FirstOrDefaultAsync<T>(ISpecification<T> spec, CancellationToken cancellationToken = default) where T : class, IEntity, new()
        => (await Query(spec).FirstOrDefaultAsync(cancellationToken))!;

    /// <inheritdoc/>
    public async Task<T> GetByIdAsync<T>(string id, CancellationToken cancellationToken = default) where T : class, IEntity, new()
        => (await this.FirstOrDefaultAsync<T>(t => t.Id == id, cancellationToken))!;

    /// <inheritdoc/>
    public async Task<IReadOnlyList<T>> ListAllAsync<T>(CancellationToken cancellationToken = default) where T : class, IEntity, new()
        => await Context.Set<T>().ToListAsync(cancellationToken);

    /// <inheritdoc/>
    public async Task<IReadOnlyList<T>> ListAsync<T>(ISpecification<T> spec, CancellationToken cancellationToken = default) where T : class, IEntity, new()
        => await Query(spec).ToListAsync(cancellationToken);

    /// <inheritdoc/>
    public async Task<IReadOnlyList<TSelect>> SelectAllAsync<T, TSelect>(Expression<Func<T, TSelect>> mapper,
        CancellationToken cancellationToken = default) where T : class, IEntity, new()
        => await Context.Set<T>().Select(mapper).ToListAsync(cancellationToken);

    /// <inheritdoc/>
    public async Task<IReadOnlyList<TSelect>> SelectAsync<T, TSelect>(ISpecification<T> spec, Expression<Func<T, TSelect>> mapper,
        CancellationToken cancellationToken = default) where T : class, IEntity, new()
        => await Query(spec).Select(mapper).ToListAsync(cancellationToken);

    /// <inheritdoc/>
    public async IAsyncEnumerable<TSelect> SelectAsAsyncEnumerable<T, TSelect>(ISpecification<T> spec, Expression<Func<T, TSelect>> mapper,
        [EnumeratorCancellation] CancellationToken cancellationToken = default) where T : class, IEntity, new()
    {
        // Rows stream as the caller enumerates, so the query stays open on the context until
        // enumeration ends. EnumeratorCancellation combines a token the caller passes to
        // WithCancellation with this parameter.
        await foreach (var item in Query(spec).Select(mapper).AsAsyncEnumerable().WithCancellation(cancellationToken))
            yield return item;
    }

    /// <inheritdoc/>
    public async Task<TSelect> SelectByIdAsync<T, TSelect>(string id, Expression<Func<T, TSelect>> mapper,
        CancellationToken cancellationToken = default) where T : class, IEntity, new()
        => (await this.SelectFirstOrDefaultAsync(t => t.Id == id, mapper, cancellationToken))!;

    /// <inheritdoc/>
    public async Task<TSelect> SelectFirstOrDefaultAsync<T, TSelect>(ISpecification<T> spec, Expression<Func<T, TSelect>> mapper,
        CancellationToken cancellationToken = default) where T : class, IEntity, new()
        => (await Query(spec).Select(mapper).FirstOrDefaultAsync(cancellationToken))!;

    /// <inheritdoc/>
    public TReturn SelectMethod<T, TSelect, TReturn>(ISpecification<T> spec, Expression<Func<T, TSelect>> mapper,
        Expression<Func<IQueryable<TSelect>, TReturn>> method) where T : class, IEntity, new()
        => method.Compile()(Query(spec).Select(mapper));

    /// <inheritdoc/>
    public Task<TSelect> MinAsync<T, TSelect>(ISpecification<T> spec, Expression<Func<T, TSelect>> fieldSelector,
        CancellationToken cancellationToken = default) where T : class, IEntity, new()
        => Query(spec).MinAsync(fieldSelector, cancellationToken);

    /// <inheritdoc/>
    public Task<TSelect> MaxAsync<T, TSelect>(ISpecification<T> spec, Expression<Func<T, TSelect>> fieldSelector,
        CancellationToken cancellationToken = default) where T : class, IEntity, new()
        => Query(spec).MaxAsync(fieldSelector, cancellationToken);

    /// <inheritdoc/>
    public async Task<IReadOnlyList<TSelect>> SelectGroupBy<T, TKey, TSelect>(ISpecification<T> spec, Expression<Func<T, TKey>> groupBy,
        Expression<Func<IGrouping<TKey, T>, TSelect>> mapper, CancellationToken cancellationToken = default) where T : class, IEntity, new()
        => await SpecificationEvaluator<T>.GetGroupBy(Query(spec), groupBy, mapper).ToListAsync(cancellationToken);

    /// <inheritdoc/>
    public Task TransactionBegin(CancellationToken cancellationToken = default)
        => Context.Database.BeginTransactionAsync(cancellationToken);

    /// <inheritdoc/>
    public Task TransactionCommit(CancellationToken cancellationToken = default)
        => Context.Database.CommitTransactionAsync(cancellationToken);

    /// <inheritdoc/>
    public Task TransactionMakeSavePoint(string name, CancellationToken cancellationToken = default)
        => Context.Database.CurrentTransaction!.CreateSavepointAsync(name, cancellationToken);

    /// <inheritdoc/>
    public Task TransactionRemoveSavePoint(string name, CancellationToken cancellationToken = default)
        => Context.Database.CurrentTransaction!.ReleaseSavepointAsync(name, cancellationToken);

    /// <inheritdoc/>
    public Task TransactionRollback(CancellationToken cancellationToken = default)
        => Context.Database.RollbackTransactionAsync(cancellationToken);

    /// <inheritdoc/>
    public Task TransactionRollbackToSavePoint(string name, CancellationToken cancellationToken = default)
        => Context.Database.CurrentTransaction!.RollbackToSavepointAsync(name, cancellationToken);

    /// <inheritdoc/>
    public async Task UpdateAsync<T>(T entity, CancellationToken cancellationToken = default) where T : class, IEntity, new()
    {
        // FirstAsync loads the tracked row with the same Id and throws if there is none.
        // EntityMapper<T>.Map gets the given entity and that row, and the save picks up only
        // changes made on the tracked row.
        EntityMapper<T>.Map(entity, await Context.Set<T>().FirstAsync(t => t.Id == entity.Id, cancellationToken));
        await Context.SaveChangesAsync(cancellationToken);
    }

    /// <inheritdoc/>
    public async Task UpdateAsync<T>(IEnumerable<T> entities, CancellationToken cancellationToken = default) where T : class, IEntity, new()
    {
        // Each entity is loaded and saved on its own, so if one fails, the earlier ones stay saved
        // unless an open transaction is rolled back.
        foreach (var entity in entities)
            await UpdateAsync(entity, cancellationToken);
    }

    /// <inheritdoc/>
    public async Task UpdateAsync<T>(ISpecification<T> spec, Action<T> updater, CancellationToken cancellationToken = default) where T : class, IEntity, new()
    {
        // The entities come back tracked, so the single save below detects the updater's changes.
        // In the example, the book titled "The Hobbit" gets its longer title.
        foreach (var entity in await Query(spec).ToListAsync(cancellationToken))
            updater(entity);
        await Context.SaveChangesAsync(cancellationToken);
    }

    /// <inheritdoc/>
    public async Task<IReadOnlyList<TFinal>> EvaluateJoinQuery<T1, T2, TKey, TSelect, TFinal>(
        IJoinQuery<T1, T2, TKey, TSelect, TFinal> joinQuery, CancellationToken cancellationToken = default)
        where T1 : class, IEntity, new()
        where T2 : class, IEntity, new()
        => await Join(Context.Set<T1>(), joinQuery).ToListAsync(cancellationToken);

    /// <summary>
    /// Joins <paramref name="outer"/> with the rows of <typeparamref name="T2"/>, then with each child join in turn.
    /// </summary>
    private IQueryable<TFinal> Join<T1, T2, TKey, TSelect, TFinal>(IQueryable<T1> outer, IJoinQuery<T1, T2, TKey, TSelect, TFinal> joinQuery)
        where T2 : class, IEntity, new()
    {
        // Outer rows are filtered by Criteria1 and inner rows by Criteria2. The two sets are
        // equi-joined on the key selectors, each pair is mapped, and CriteriaResult filters the
        // mapped values. In the example, the books after 1950 paired with their authors give two
        // strings.
        var result = outer.Where(joinQuery.Criteria1)
            .Join(Context.Set<T2>().Where(joinQuery.Criteria2), joinQuery.KeySelector1, joinQuery.KeySelector2, joinQuery.Mapper)
            .Where(joinQuery.CriteriaResult);
        // Without a child this is the last join, and the cast throws unless the mapped type can be
        // used as TFinal.
        if (joinQuery.Child is null)
            return (IQueryable<TFinal>)result;

        // The child's type arguments are known only at run time, so they are read from the
        // IJoinQuery<,,,,> it implements. The child's first type argument must match this join's
        // mapped type, because the mapped rows become its outer query.
        var childTypes = joinQuery.Child.GetType().GetInterfaces()
            .First(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IJoinQuery<,,,,>))
            .GetGenericArguments();
        // Join is closed over the child's types and invoked on the current result, and the
        // recursion ends at a query with no child. GetMethod finds Join by name, so it must stay
        // the only private instance method with that name.
        return (IQueryable<TFinal>)GetType().GetMethod(nameof(Join), BindingFlags.NonPublic | BindingFlags.Instance)!
            .MakeGenericMethod(childTypes)
            .Invoke(this, new object[] { result, joinQuery.Child })!;
    }

    /// <inheritdoc/>
    public void Dispose() => Context.Dispose();

    /// <inheritdoc/>
    public ValueTask DisposeAsync() => Context.DisposeAsync();
}
