/*
 * Takes a query and include descriptions, returning a query of the same element type.
 */
namespace Privivio.Data.Querying
{
    using Privivio.Data.Models;

    public interface IIncludeEvaluator<T> where T : IEntity
    {
        IQueryable<T> Include(IQueryable<T> query, List<IIncludeInformation> includes);
    }
}
