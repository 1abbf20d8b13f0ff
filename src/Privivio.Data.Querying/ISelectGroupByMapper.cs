/*
 * Supplies a projection expression that turns an IGrouping of entities under a key into a result;
 * the WithContext variant adds a settable MapperContext.
 */
namespace Privivio.Data.Querying
{
    using Privivio.Data.Models;
    using System.Linq.Expressions;

    public interface ISelectGroupByMapperWithContext<T, TKey, TS, TContext> : ISelectGroupByMapper<T, TKey, TS>
        where T : class, IEntity, new()
    {
        TContext MapperContext { get; set; }
    }

    public interface ISelectGroupByMapper<T, TKey, TS> where  T : class , IEntity, new() { 
        Expression<Func<IGrouping<TKey,T>,TS>> GroupByMapper { get; }
    }
}
