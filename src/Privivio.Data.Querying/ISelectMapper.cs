/*
 * Supplies a projection expression from an entity to a result type; the WithContext variant adds a
 * settable MapperContext.
 */
namespace Privivio.Data.Querying
{
    using Privivio.Data.Models;
    using System.Linq.Expressions;

    public interface ISelectMapperWithContext<T, TS, TContext> : ISelectMapper<T, TS> where T : class, IEntity, new()
    {
        TContext MapperContext { get; set; }
    }

    public interface ISelectMapper<T,TS> where T: class, IEntity, new() { 
        Expression<Func<T,TS>> Mapper { get; }
    }
}
