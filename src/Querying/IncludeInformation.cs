/*
 * Holds one include step: an expression from TOrigin to TInclude and a split-query flag.
 * ThenInclude builds the next step with TInclude as its origin and links it in, so Include(o =>
 * o.Customer).ThenInclude(c => c.Address) gives an IncludeInformation<Order, Customer> whose
 * follow-up is an IncludeInformation<Customer, Address>.
 */
using Privivio.Data.Exceptions;
using System;
using System.Linq.Expressions;

namespace Privivio.Data.Querying;

public partial class IncludeInformation<TOrigin, TInclude> : IIncludeInformation<TInclude>
{
    public IncludeInformation(Expression<Func<TOrigin, TInclude>> includeExpression, bool asSplitQuery)
    {
        IncludeExpression = includeExpression;
        AsSplitQuery = asSplitQuery;
    }

    private Expression<Func<TOrigin, TInclude>> IncludeExpression { get; }

    /// <inheritdoc/>
    public bool AsSplitQuery { get; set; }

    /// <summary>
    /// Returns the stored expression under caller-supplied type arguments, which must equal this
    /// instance's exactly or a SpecificationException is thrown; after both checks the cast cannot
    /// yield null.
    /// </summary>
    public Expression<Func<TOrigin1, TInclude1>> GetExpression<TOrigin1, TInclude1>()
    {
        if (typeof(TOrigin) != typeof(TOrigin1))
            throw new SpecificationException("Types don't match");

        if (typeof(TInclude) != typeof(TInclude1))
            throw new SpecificationException("Types don't match.");


        return (IncludeExpression as Expression<Func<TOrigin1, TInclude1>>)!;
    }

    /// <summary>
    /// Will return the type of TInclude
    /// </summary>
    public Type GetIncludeType() => typeof(TInclude);

    /// <summary>
    /// Will return the type of the property before the include
    /// </summary>
    public Type GetOriginType() => typeof(TOrigin);

    /// <summary>
    /// Only one follow-up is kept, so a second ThenInclude on the same step replaces the first.
    /// </summary>
    public IIncludeInformation? ThenIncludeInformation { get; set; }
    public IIncludeInformation<TRequestedInclude> ThenInclude<TRequestedInclude>(System.Linq.Expressions.Expression<Func<TInclude, TRequestedInclude>> expression)
    {
        var include = new IncludeInformation<TInclude, TRequestedInclude>(expression, AsSplitQuery);
        ThenIncludeInformation = include;
        return include;
    }

    public Expression<Func<TOrigin, TInclude>> GetExpression() => IncludeExpression;
}
