using System;
using System.Linq.Expressions;

namespace Privivio.Data.Querying;

/// <summary>
/// Class to keep track of Order By in specification
/// </summary>
public partial class OrderByData<T>
{
    public OrderByData(bool isDescending, Expression<Func<T, object>> expression)
    {
        IsDescending = isDescending;
        Expression = expression;
    }

    /// <summary>
    /// Expression of the current OrderBy/ThenBy
    /// </summary>
    public Expression<Func<T, object>> Expression { get; set; }

    /// <summary>
    /// Indicate if the current query is descending
    /// </summary>
    public bool IsDescending { get; set; }

    /// <summary>
    /// If it's an OrderBy with multiple conditions this property will be 
    /// populated with the information of the ThenBy called
    /// </summary>
    public OrderByData<T>? ThenByData { get; private set; }

    /// <summary>
    /// Returns the new node rather than this, so chained calls extend the list. Calling ThenBy
    /// twice on the same node drops the earlier successor and its whole chain.
    /// </summary>
    public OrderByData<T> ThenBy(Expression<Func<T, object>> thenBy, bool isDescending = false)
    {
        if (thenBy == null) throw new ArgumentNullException(nameof(thenBy));

        ThenByData = new OrderByData<T>(isDescending, thenBy);
        return ThenByData;
    }
}
