/*
 * Checks that EntityMapper copies plain values such as Id and Name from one entity to another.
 * References to other entities or to lists of entities are copied only when mapEntities is true;
 * the destination then shares the origin's own instances.
 */
namespace Privivio.Data.Tests;

public class EntityMapperTests
{
    [Fact]
    public void Map_CopiesPlainValuesAndEntitiesOnlyWhenAsked()
    {
        var origin = new Customer { Name = "Ada", Orders = { new Order() } };
        var destination = new Customer();
        var destinationOrders = destination.Orders;

        EntityMapper<Customer>.Map(origin, destination);
        Assert.Equal(origin.Id, destination.Id);
        Assert.Equal("Ada", destination.Name);
        Assert.Same(destinationOrders, destination.Orders);

        EntityMapper<Customer>.Map(origin, destination, mapEntities: true);
        Assert.Same(origin.Orders, destination.Orders);

        var order = new Order { Customer = origin };
        var copy = EntityMapper<Order>.Map(order, new Order());
        Assert.Null(copy.Customer);
        Assert.Same(origin, EntityMapper<Order>.Map(order, copy, mapEntities: true).Customer);
    }
}
