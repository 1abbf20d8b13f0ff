/*
 * Tests Specification and SpecificationEvaluator on in-memory LINQ, without a database. It covers
 * how criteria, ordering and paging shape a query, and how typed include expressions are stored
 * and read back.
 */
using Privivio.Data.Exceptions;
using Privivio.Data.Querying;

namespace Privivio.Data.Tests;

public class SpecificationTests
{
    [Fact]
    public void GetQuery_AppliesCriteriaOrderAndPagingOnlyWhenEnabled()
    {
        var orders = new[]
        {
            new Order { Product = "b", Total = 1 },
            new Order { Product = "a", Total = 2 },
            new Order { Product = "b", Total = 3 },
            new Order { Product = "a", Total = 4 },
            new Order { Product = "c", Total = 0 },
        }.AsQueryable();
        var spec = new Specification<Order> { Criteria = o => o.Total > 0, Skip = 1, Take = 2 };
        spec.OrderBy(o => o.Product).ThenBy(o => o.Total, isDescending: true);

        // With paging off, Skip and Take are ignored. c:0 fails Total > 0, and the rest sort by
        // product, then by total descending, as a4, a2, b3, b1. Turning paging on leaves 2 and 3.
        Assert.Equal(new[] { 4, 2, 3, 1 }, SpecificationEvaluator<Order>.GetQuery(orders, spec).Select(o => o.Total));

        spec.IsPagingEnabled = true;
        Assert.Equal(new[] { 2, 3 }, SpecificationEvaluator<Order>.GetQuery(orders, spec).Select(o => o.Total));
    }

    [Fact]
    public void Include_ThenIncludeOnCollection_ChainsTypedExpressions()
    {
        var spec = new Specification<Customer>();
        spec.Include(c => c.Orders, asSplitQuery: true).ThenInclude(o => o.Customer);

        var include = Assert.Single(spec.GetIncludeInformations());
        var thenInclude = include.ThenIncludeInformation;
        Assert.Equal("c => c.Orders", include.GetExpression<Customer, List<Order>>().ToString());
        Assert.Equal("o => o.Customer", thenInclude.GetExpression<Order, Customer>().ToString());
        // The split-query flag given to Include is expected on the chained ThenInclude. Reading an
        // expression with the wrong source type or the wrong property type throws.
        Assert.True(thenInclude.AsSplitQuery);
        Assert.Throws<SpecificationException>(() => include.GetExpression<Order, List<Order>>());
        Assert.Throws<SpecificationException>(() => include.GetExpression<Customer, Order>());
    }
}
