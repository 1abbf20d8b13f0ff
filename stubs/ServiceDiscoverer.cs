// Stand-in for the package Anum.Ioc, which no registry here serves:
// only the members that Privivio.Data calls.
using System.Reflection;
using Anum.Miscellaneous.Attributes;
using Microsoft.Extensions.DependencyInjection;

namespace Anum.Ioc;

/// <summary>
/// Registers the interfaces marked with a <see cref="ServiceAttribute"/> with the class that implements them.
/// </summary>
public class ServiceDiscoverer
{
    private readonly IServiceCollection _services;

    public ServiceDiscoverer(IServiceCollection services)
    {
        _services = services;
    }

    public ServiceDiscovererContext Context { get; } = new();

    /// <summary>
    /// Adds every interface of <see cref="ServiceDiscovererContext.DefinitionsAssemblies"/> that carries
    /// <typeparamref name="TAttribute"/>, with its implementation, to the service collection.
    /// </summary>
    public void DiscoveringServices<TAttribute>(ServiceLifetime lifetime) where TAttribute : ServiceAttribute
    {
        var types = Context.DefinitionsAssemblies.SelectMany(assembly => assembly.GetTypes()).ToList();
        foreach (var service in types.Where(type => type.IsInterface))
        {
            var attribute = service.GetCustomAttribute<TAttribute>();
            if (attribute is null)
                continue;

            var implementation = types.FirstOrDefault(type => type.IsClass && !type.IsAbstract && Implements(type, service));
            if (implementation is null)
            {
                if (attribute.Optional)
                    continue;
                throw new InvalidOperationException($"No class implements the service {service.FullName}.");
            }

            _services.Add(new ServiceDescriptor(service, implementation, attribute.Lifetime ?? lifetime));
        }
    }

    private static bool Implements(Type type, Type service)
    {
        if (!service.IsGenericTypeDefinition)
            return !type.IsGenericTypeDefinition && service.IsAssignableFrom(type);

        return type.IsGenericTypeDefinition
            && type.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == service);
    }
}

/// <summary>
/// What a <see cref="ServiceDiscoverer"/> looks through.
/// </summary>
public class ServiceDiscovererContext
{
    public List<Assembly> DefinitionsAssemblies { get; } = new();
}
