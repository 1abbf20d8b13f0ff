/*
 * Describes one query over an entity type: a filter expression, Skip and Take values with an
 * IsPagingEnabled flag, include chains started by Include, and ordering started by OrderBy. The
 * Get methods read the includes and ordering back.
 */
namespace Privivio.Data.Querying
{
    using Privivio.Data.Models;
    using System.Linq.Expressions;

    public interface ISpecification<T> where T : IEntity
    {
        Expression<Func<T, bool>> Criteria { get; }
        bool IsPagingEnabled { get; set; }
        bool AsSplitQuery { get; set; }
        int Skip { get; set; }
        int Take { get; set; }

        List<IIncludeInformation> GetIncludeInformations();

        OrderByData<T> GetOrderByData();

        IIncludeInformation<TInclude> Include<TInclude>(
            Expression<Func<T, TInclude>> expression,
            bool asSplitQuery = false);

        OrderByData<T> OrderBy(Expression<Func<T, object>> orderBy, bool isDescending = false);
    }
}
