/*
 * Builds an in-memory SQLite library of two authors and three books, gets the data-access object
 * through dependency injection, and runs each kind of read and write against it, printing the
 * results. Each step depends on the earlier ones: the update renames a book the insert created,
 * and the final count reflects the delete.
 */
using System.Linq.Expressions;
using Anum.Ioc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Privivio.Data;
using Privivio.Data.Extents;
using Privivio.Data.Models;
using Privivio.Data.Querying;

var services = new ServiceCollection();
services.AddDbContext<LibraryContext>(options => options.UseSqlite("DataSource=:memory:"));
new ServiceDiscoverer(services).DiscoverPrivivioDataServices();
await using var dao = services.BuildServiceProvider().GetRequiredService<IDao<LibraryContext>>();
// An in-memory SQLite database lives only while its connection is open, so the connection is
// opened before EnsureCreated builds the schema and is kept open for the whole run.
dao.Context.Database.OpenConnection();
dao.Context.Database.EnsureCreated();

var tolkien = new Author { Name = "Tolkien", Books = { new() { Title = "The Hobbit", Year = 1937 }, new() { Title = "The Lord of the Rings", Year = 1954 } } };
var leGuin = new Author { Name = "Le Guin", Books = { new() { Title = "A Wizard of Earthsea", Year = 1968 } } };
await dao.AddAsync(new[] { tolkien, leGuin });
// Clearing the tracker makes later reads build entities from rows instead of reusing the inserted
// instances.
dao.Context.ChangeTracker.Clear();
Console.WriteLine($"added: {await dao.CountAsync<Author>(a => true)} authors, {await dao.CountAsync<Book>(b => true)} books");

var spec = new Specification<Book>();
spec.Include(b => b.Author);
// Descending year order lists the books as 1968, 1954, then 1937.
spec.OrderBy(b => b.Year, isDescending: true);
foreach (var book in await dao.ListAsync(spec))
    Console.WriteLine($"list: {book.Year} {book.Title} by {book.Author!.Name}");

// BookLine supplies its own mapper, and the predicate keeps only the 1937 and 1954 books.
foreach (var line in await dao.SelectAsync<Book, BookLine>(b => b.Year < 1960))
    Console.WriteLine($"select: {line.Text}");

// Prints "Tolkien has 2 book(s)" and "Le Guin has 1 book(s)".
foreach (var line in await dao.SelectGroupBy<Book, string, string>(b => true, b => b.Author!.Name, g => g.Key + " has " + g.Count() + " book(s)"))
    Console.WriteLine($"group by: {line}");

var join = new JoinQuery<Book, Author, string, string>
{
    Criteria1 = b => b.Year > 1950,
    KeySelector1 = b => b.AuthorId!,
    Criteria2 = a => true,
    KeySelector2 = a => a.Id,
    CriteriaResult = s => true,
    Mapper = (b, a) => a.Name + " wrote " + b.Title,
};
// Joining books after 1950 on AuthorId to author Id gives one line for Tolkien and one for Le
// Guin.
foreach (var line in await dao.EvaluateJoinQuery(join))
    Console.WriteLine($"join: {line}");

await dao.UpdateAsync<Book>(b => b.Title == "The Hobbit", b => b.Title = "The Hobbit, or There and Back Again");
Console.WriteLine($"update: {(await dao.FirstOrDefaultAsync<Book>(b => b.Year == 1937))!.Title}");

await dao.TransactionBegin();
await dao.DeleteAsync<Book>(b => b.Year == 1968);
// The delete is kept only by the commit, which leaves 2 books.
await dao.TransactionCommit();
Console.WriteLine($"delete in a transaction: {await dao.CountAsync<Book>(b => true)} books left");

public class Author : Entity
{
    public string Name { get; set; } = "";
    public List<Book> Books { get; set; } = new();
}

public class Book : Entity
{
    public string Title { get; set; } = "";
    public int Year { get; set; }
    public string? AuthorId { get; set; }
    public Author? Author { get; set; }
}

public class LibraryContext(DbContextOptions<LibraryContext> options) : DbContext(options), IDaoContext
{
    public DbSet<Author> Authors => Set<Author>();
    public DbSet<Book> Books => Set<Book>();
}

public class BookLine : ISelectMapper<Book, BookLine>
{
    public string Text { get; set; } = "";
    public Expression<Func<Book, BookLine>> Mapper => b => new BookLine { Text = b.Title + " (" + b.Year + ")" };
}
