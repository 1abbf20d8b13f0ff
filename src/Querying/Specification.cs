using Privivio.Data.Models;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Privivio.Data.Querying;

/// <summary>
/// Only describes a query; SpecificationEvaluator turns it into IQueryable operators.
/// </summary>
public class Specification<T> : ISpecification<T> where T : IEntity
{
    /// <summary>
    /// Includes are kept in call order. GetIncludeInformations returns this same list, not a copy.
    /// </summary>
    private readonly List<IIncludeInformation> _includeInformations = new();

    /// <summary>
    /// The criteria property will be used to apply conditions to a query
    /// </summary>
    public Expression<Func<T, bool>> Criteria { get; set; }

    /// <summary>
    /// This method will map all the include clauses into a collection of <see cref="IIncludeInformation" />
    /// </summary>
    /// <returns>A collection of <see cref="IIncludeInformation" /></returns>
    public virtual List<IIncludeInformation> GetIncludeInformations() => _includeInformations;

    /// <summary>
    /// Stays null until OrderBy is called, and the evaluator then skips ordering.
    /// </summary>
    private OrderByData<T> _orderByData;

    /// <summary>
    /// This method will map the order by clauses into a <see cref="OrderByData" />.
    /// </summary>
    /// <returns>
    /// <see cref="OrderByData" /> with the order by information, its mapped so it can
    /// be used by queries, blueprints like entity framework or queries.
    /// </returns>
    public virtual OrderByData<T> GetOrderByData() => _orderByData;

    /// <inheritdoc/>
    public virtual IIncludeInformation<TInclude> Include<TInclude>(Expression<Func<T, TInclude>> expression, bool asSplitQuery = false)
    {
        // The include takes the asSplitQuery argument, not this specification's AsSplitQuery
        // property.
        IncludeInformation<T, TInclude> include = new(expression, asSplitQuery);
        _includeInformations.Add(include);
        return include;
    }

    /// <summary>
    /// The asSplitQuery helps to indicate the creation
    /// of <see cref="IIncludeInformation"/>, so they can be map as splitQueries
    /// </summary>
    public bool AsSplitQuery { get; set; } = false;

    /// <summary>
    /// The IsPagingEnable property is used when Skip and Take are defined
    /// so it applies a take a skip to a query if the property is true
    /// </summary>
    public bool IsPagingEnabled { get; set; }

    /// <summary>
    /// This method will populate the <see cref="_orderByData"/>
    /// with the received Expression
    /// </summary>
    /// <param name="orderBy">The expression that uses the property to order</param>
    public virtual OrderByData<T> OrderBy(Expression<Func<T, object>> orderBy, bool isDescending = false)
    {
        if (orderBy == null) throw new ArgumentNullException(nameof(orderBy));

        // Replaces any earlier ordering along with its ThenBy chain.
        _orderByData = new OrderByData<T>(isDescending, orderBy);
        return _orderByData;
    }

    /// <summary>
    /// The amount of items to skip in paging
    /// </summary>
    public int Skip { get; set; }

    /// <summary>
    /// The amount of items to take in the paging
    /// </summary>
    public int Take { get; set; }
}
