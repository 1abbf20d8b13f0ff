/*
 * Registers the data layer's services: adds IDao's assembly to the discoverer's definition
 * assemblies, then discovers types marked with PrivivioDataServiceAttribute, passing Transient as
 * lifetime.
 */
using Privivio.Data.Attributes;
using Anum.Ioc;
using Microsoft.Extensions.DependencyInjection;

namespace Privivio.Data.Extents;

public static class ServiceDiscovererExtent
{
    public static void DiscoverPrivivioDataServices(this ServiceDiscoverer serviceDiscoverer)
    {
        serviceDiscoverer.Context.DefinitionsAssemblies.Add(typeof(IDao).Assembly);
        serviceDiscoverer.DiscoveringServices<PrivivioDataServiceAttribute>(ServiceLifetime.Transient);        
    }
}
