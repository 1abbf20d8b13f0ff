/*
 * Two test entities: a customer owning a list of orders, and an order that points back through
 * CustomerId and Customer.
 */
using Privivio.Data.Models;

namespace Privivio.Data.Tests;

public class Customer : Entity
{
    public string Name { get; set; } = "";
    public List<Order> Orders { get; set; } = new();
}

public class Order : Entity
{
    public string Product { get; set; } = "";
    public int Total { get; set; }
    public string? CustomerId { get; set; }
    public Customer? Customer { get; set; }
}
