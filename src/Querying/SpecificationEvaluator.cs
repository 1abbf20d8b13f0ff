using Privivio.Data.Exceptions;
using Privivio.Data.Models;
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Privivio.Data.Querying;

/// <summary>
/// Builds up IQueryable operators only; nothing runs until the result is enumerated.
/// </summary>
public static class SpecificationEvaluator<T> where T : IEntity
{

    /// <summary>
    /// Uses no specification, so any filtering or ordering must already be on query.
    /// </summary>
    public static IQueryable<TMap> GetGroupBy<TKey, TMap>(
        IQueryable<T> query,
        Expression<Func<T, TKey>> groupBy,
        Expression<Func<IGrouping<TKey, T>, TMap>> mapper
    ) => query.GroupBy(groupBy).Select(mapper);


    /// <summary>
    /// The order of steps matters: filter, then sort, then page, so Skip and Take count filtered
    /// rows in sorted order. Without an includeEvaluator, the specification's includes are ignored.
    /// Paging applies only when IsPagingEnabled is set; for example, Skip 20 with Take 10 yields
    /// rows 21 to 30, and Take 0 yields none.
    /// </summary>
    public static IQueryable<T> GetQuery(
        IQueryable<T> inputQuery,
        ISpecification<T> specification,
        IIncludeEvaluator<T>? includeEvaluator = null
    )
    {

        // The query to return
        IQueryable<T> query = inputQuery;

        // Evaluate Include
        query = Includes(specification, query, includeEvaluator);

        // Evaluate Criteria
        query = Criteria(specification, query);

        // Evaluate Orderby or OrderbyDescending
        query = Order(specification, query);

        // Evaluate Skip and Take
        query = Paging(specification, query);

        return query;
    }

    /// <summary>
    /// Helper that adds the Criteria of the specification
    /// </summary>
    private static IQueryable<T> Criteria(ISpecification<T> specification, IQueryable<T> query)
    {
        // Evaluate the criteria has been defined
        if (specification.Criteria is not null)
        {
            // Modify the IQueryable
            query = query.Where(specification.Criteria);
        }
        // Return the query with the criteria added
        return query;
    }

    /// <summary>
    /// Helepr Method that evaluates all include
    /// </summary>
    private static IQueryable<T> Includes(ISpecification<T> specification, IQueryable<T> query, IIncludeEvaluator<T>? includeEvaluator)
    {
        // Evalute the Includeevaluator has been defined
        if (includeEvaluator is not null)
        {
            // Add the includes to the query
            query = includeEvaluator.Include(query, specification.GetIncludeInformations());
        }
        // Return the query after the includes
        return query;
    }


    /// <summary>
    /// This method adds OrderBy or OrderByDescending
    /// </summary>
    private static IQueryable<T> Order(ISpecification<T> specification, IQueryable<T> query)
    {
        // Take the information form the specification
        OrderByData<T>? orderByData = specification.GetOrderByData();

        // It should be populated
        if (orderByData is null) return query;

        // First apply the OrderBy or OrderByDescending
        var result = orderByData.IsDescending
            ? query.OrderByDescending(orderByData.Expression)
            : query.OrderBy(orderByData.Expression);

        // If there is a ThenBy or ThenByDescending
        OrderByData<T>? thenByData = orderByData.ThenByData;
        // Applies each ThenBy level after the primary key in chain order. For example, OrderBy(a)
        // followed by ThenBy(b, true) sorts by a, then by b descending.
        while (thenByData is not null)
        {
            // Use the ThenBy or ThenByDescending depending on the data
            result = thenByData.IsDescending
                ? result.ThenByDescending(thenByData.Expression)
                : result.ThenBy(thenByData.Expression);

            thenByData = thenByData.ThenByData;
        }

        // Return the ordered query
        return result;
    }

    /// <summary>
    /// Helper that applies Skip and Take to the query
    /// </summary>
    private static IQueryable<T> Paging(ISpecification<T> specification, IQueryable<T> query)
    {
        // If the paging is enable 
        if (specification.IsPagingEnabled)
        {
            // Apply a skip and take to the query
            query = query.Skip(specification.Skip).Take(specification.Take);
        }
        // Return the query
        return query;
    }
}
