/*
 * Lets an include whose target is a collection continue into its element type. Each overload
 * builds an include that starts from the element type and inherits the source's split-query flag.
 * It stores that include as the source's single follow-up, replacing any earlier one, and returns
 * it for further chaining; the second overload covers includes typed as List.
 */
using Privivio.Data.Models;
using System;
using System.Collections.Generic;

namespace Privivio.Data.Querying;

public static class IIncludeInformationExtensions
{
    public static IncludeInformation<TInclude, TRequestedInclude> ThenInclude<TInclude, TRequestedInclude>(this IIncludeInformation<IEnumerable<TInclude>> source, System.Linq.Expressions.Expression<Func<TInclude, TRequestedInclude>> expression)
    {
        var include = new IncludeInformation<TInclude, TRequestedInclude>(expression, source.AsSplitQuery);
        source.ThenIncludeInformation = include;
        return include;
    }

    public static IncludeInformation<TInclude, TRequestedInclude> ThenInclude<TInclude, TRequestedInclude>(this IIncludeInformation<List<TInclude>> source, System.Linq.Expressions.Expression<Func<TInclude, TRequestedInclude>> expression)
    {
        var include = new IncludeInformation<TInclude, TRequestedInclude>(expression, source.AsSplitQuery);
        source.ThenIncludeInformation = include;
        return include;
    }
}
