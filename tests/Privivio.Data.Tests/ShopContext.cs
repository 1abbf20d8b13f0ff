using Anum.Ioc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Privivio.Data.Extents;

namespace Privivio.Data.Tests;

public class ShopContext(DbContextOptions<ShopContext> options) : DbContext(options), IDaoContext
{
    public DbSet<Customer> Customers => Set<Customer>();
    public DbSet<Order> Orders => Set<Order>();

    /// <summary>
    /// Resolves the DAO as a caller does: its own context over SQLite in memory, then the discovered services.
    /// </summary>
    public static IDao<ShopContext> OpenDao()
    {
        var services = new ServiceCollection();
        services.AddDbContext<ShopContext>(options => options.UseSqlite("DataSource=:memory:"));
        new ServiceDiscoverer(services).DiscoverPrivivioDataServices();
        var dao = services.BuildServiceProvider().GetRequiredService<IDao<ShopContext>>();
        // An in-memory SQLite database exists only while its connection stays open. The connection
        // is opened before EnsureCreated and kept open for the DAO.
        dao.Context.Database.OpenConnection();
        dao.Context.Database.EnsureCreated();
        return dao;
    }
}
