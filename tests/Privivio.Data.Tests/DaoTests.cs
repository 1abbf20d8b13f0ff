/*
 * Runs each DAO operation against a fresh SQLite in-memory database seeded with Ada (orders pen:5,
 * ink:20) and Bob (pad:30). xUnit calls InitializeAsync before each test and DisposeAsync after
 * it. Each test gets its own instance, so no rows or tracked entities carry over between tests.
 * The expected arrays below are traced from those three orders.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Privivio.Data.Extents;
using Privivio.Data.Querying;

namespace Privivio.Data.Tests;

public class DaoTests : IAsyncLifetime
{
    /// <summary>
    /// Each test's DAO holds its own in-memory database, which lives on the connection that OpenDao
    /// opens.
    /// </summary>
    private readonly IDao<ShopContext> _dao = ShopContext.OpenDao();
    private readonly Customer _ada = new() { Name = "Ada", Orders = { new() { Product = "pen", Total = 5 }, new() { Product = "ink", Total = 20 } } };
    private readonly Customer _bob = new() { Name = "Bob", Orders = { new() { Product = "pad", Total = 30 } } };

    public async Task InitializeAsync()
    {
        await _dao.AddAsync(new[] { _ada, _bob });
        // Detaching the seeded objects lets a test attach a new object with an existing Id, as the
        // customer update below does, without clashing with a tracked instance of the same key.
        _dao.Context.ChangeTracker.Clear();
    }

    public async Task DisposeAsync() => await _dao.DisposeAsync();

    /// <summary>
    /// Sorting the product:total strings makes the assertions independent of the order rows come
    /// back in.
    /// </summary>
    private async Task<string[]> Products() =>
        (await _dao.ListAllAsync<Order>()).Select(o => $"{o.Product}:{o.Total}").Order().ToArray();

    [Fact]
    public void DiscoverPrivivioDataServices_ResolvesDaoOverTheCallersContext()
    {
        Assert.IsType<Dao<ShopContext>>(_dao);
    }

    [Fact]
    public async Task Read_BySpecCriteriaAndId()
    {
        // All three orders pass Total > 1. Sorted by customer name, then by total descending, they
        // run ink, pen, pad, and Skip 1, Take 2 leave pen and pad.
        var spec = new Specification<Order> { Criteria = o => o.Total > 1, IsPagingEnabled = true, Skip = 1, Take = 2 };
        spec.OrderBy(o => o.Customer!.Name).ThenBy(o => o.Total, isDescending: true);

        Assert.Equal(new[] { "pen", "pad" }, (await _dao.ListAsync(spec)).Select(o => o.Product));
        Assert.Equal("Bob", (await _dao.GetByIdAsync<Customer>(_bob.Id)).Name);
        Assert.Equal("ink", (await _dao.FirstOrDefaultAsync<Order>(o => o.Total == 20))!.Product);
        Assert.Null(await _dao.FirstOrDefaultAsync<Order>(o => o.Total == 21));
        Assert.Equal(2, await _dao.CountAsync<Order>(o => o.CustomerId == _ada.Id));
        Assert.True(await _dao.AnyAsync<Customer>(c => c.Name == "Ada"));
        Assert.False(await _dao.AnyAsync<Customer>(c => c.Name == "Eve"));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task Include_ThenIncludeOnCollection_LoadsRelatedRows(bool asSplitQuery)
    {
        var spec = new Specification<Order> { Criteria = o => o.Total == 20 };
        // Loads the order's customer, then that customer's orders; both theory cases expect the
        // same two products.
        spec.Include(o => o.Customer, asSplitQuery).ThenInclude(c => c!.Orders);

        var order = Assert.Single(await _dao.ListAsync(spec));
        Assert.Equal(new[] { "ink", "pen" }, order.Customer!.Orders.Select(o => o.Product).Order());
    }

    [Fact]
    public async Task AddUpdateAndDelete_ChangeStoredRows()
    {
        var cap = await _dao.AddAsync(new Order { Product = "cap", Total = 1 });
        // The final products hold no "new" row, so this update is expected to change Ada's name
        // without storing the nested order. On the next line only pad (30) passes Total > 25, so
        // it becomes 31.
        await _dao.UpdateAsync(new Customer { Id = _ada.Id, Name = "Ada L.", Orders = { new() { Product = "new" } } });
        await _dao.UpdateAsync<Order>(o => o.Total > 25, o => o.Total++);
        await _dao.DeleteByIdAsync<Order>(cap.Id);
        await _dao.DeleteAsync(_ada.Orders[0]);
        // Clearing again makes the reads below come from the database rather than from tracked
        // objects.
        _dao.Context.ChangeTracker.Clear();

        Assert.Equal("Ada L.", (await _dao.GetByIdAsync<Customer>(_ada.Id)).Name);
        Assert.Equal(new[] { "ink:20", "pad:31" }, await Products());
    }

    private class Summary : ISelectMapperWithContext<Order, Summary, string>
    {
        public string MapperContext { get; set; } = "";
        public string Text { get; set; } = "";
        public Expression<Func<Order, Summary>> Mapper
        {
            get
            {
                // Copying MapperContext to a local makes the expression capture that string rather
                // than this Summary. The test expects the "#" passed to SelectByIdAsync to arrive
                // here, which gives "#pad" for Bob's only order.
                var prefix = MapperContext;
                return o => new Summary { Text = prefix + o.Product };
            }
        }
    }

    private class ProductMapper : ISelectMapper<Order, string>
    {
        public Expression<Func<Order, string>> Mapper => o => o.Product;
    }

    [Fact]
    public async Task Select_ProjectsWithExpressionsAndMappers()
    {
        var spec = new Specification<Order> { Criteria = o => o.CustomerId == _ada.Id };
        spec.OrderBy(o => o.Product);

        // Ada's orders sorted by product are ink then pen, so the totals are 20, 5, with sum 25,
        // min 5 and max 20.
        Assert.Equal(new[] { 20, 5 }, await _dao.SelectAsync(spec, o => o.Total));
        Assert.Equal("ink", await _dao.SelectFirstOrDefaultAsync<Order, string, ProductMapper>(spec));
        Assert.Equal("#pad", (await _dao.SelectByIdAsync<Order, Summary, string>(_bob.Orders[0].Id, "#"))!.Text);
        Assert.Equal(3, (await _dao.SelectAllAsync<Order, string, ProductMapper>()).Count);
        Assert.Equal(new[] { "ink", "pen" }, await _dao.SelectAsAsyncEnumerable(spec, o => o.Product).ToListAsync());
        Assert.Equal(25, _dao.SelectMethod(spec, o => o.Total, totals => totals.Sum()));
        Assert.Equal(5, await _dao.MinAsync(spec, o => o.Total));
        Assert.Equal(20, await _dao.MaxAsync(spec, o => o.Total));
    }

    [Fact]
    public async Task SelectGroupBy_MapsEachGroup()
    {
        // Grouping all orders by CustomerId gives Ada 5 + 20 = 25 and Bob 30.
        var totals = await _dao.SelectGroupBy<Order, string, int>(o => o.Total > 1, o => o.CustomerId!, g => g.Sum(o => o.Total));

        Assert.Equal(new[] { 25, 30 }, totals.Order());
    }

    private class Row
    {
        public string CustomerId { get; set; } = "";
        public string Name { get; set; } = "";
    }

    [Fact]
    public async Task EvaluateJoinQuery_RunsEveryChainedJoin()
    {
        // The first join pairs each order with its customer and drops Bob, leaving two Ada rows.
        // The chained join matches each of those rows with Ada's only order under 10, so Ada:pen
        // comes out twice.
        var join = new JoinQuery<Order, Customer, string, Row, string>
        {
            Criteria1 = o => o.Total > 1,
            KeySelector1 = o => o.CustomerId!,
            Criteria2 = c => true,
            KeySelector2 = c => c.Id,
            CriteriaResult = r => r.Name != "Bob",
            Mapper = (o, c) => new Row { CustomerId = c.Id, Name = c.Name },
        };
        join.ThenJoin(new JoinQuery<Row, Order, string, string>
        {
            Criteria1 = r => true,
            KeySelector1 = r => r.CustomerId,
            Criteria2 = o => o.Total < 10,
            KeySelector2 = o => o.CustomerId!,
            CriteriaResult = s => s != "",
            Mapper = (r, o) => r.Name + ":" + o.Product,
        });

        Assert.Equal(new[] { "Ada:pen", "Ada:pen" }, await _dao.EvaluateJoinQuery(join));
    }

    [Fact]
    public async Task Transactions_CommitRollbackAndSavePoints()
    {
        // Rolling back to "undone" drops only the order added after that savepoint, so the commit
        // keeps "kept", whose Total defaults to 0. The second transaction is rolled back whole.
        await _dao.TransactionBegin();
        await _dao.AddAsync(new Order { Product = "kept" });
        await _dao.TransactionMakeSavePoint("released");
        await _dao.TransactionRemoveSavePoint("released");
        await _dao.TransactionMakeSavePoint("undone");
        await _dao.AddAsync(new Order { Product = "undone" });
        await _dao.TransactionRollbackToSavePoint("undone");
        await _dao.TransactionCommit();

        await _dao.TransactionBegin();
        await _dao.AddAsync(new Order { Product = "rolled back" });
        await _dao.TransactionRollback();

        Assert.Equal(new[] { "ink:20", "kept:0", "pad:30", "pen:5" }, await Products());
    }
}
