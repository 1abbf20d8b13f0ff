// Stand-in for the package Anum.Miscellaneous.Attributes, which no registry here serves:
// only the members that Privivio.Data calls.
using Microsoft.Extensions.DependencyInjection;

namespace Anum.Miscellaneous.Attributes;

/// <summary>
/// Marks an interface as a service that <see cref="Anum.Ioc.ServiceDiscoverer"/> registers.
/// </summary>
public class ServiceAttribute : Attribute
{
    public ServiceAttribute()
    {
    }

    public ServiceAttribute(ServiceLifetime lifetime)
    {
        Lifetime = lifetime;
    }

    public ServiceAttribute(bool optional)
    {
        Optional = optional;
    }

    public ServiceAttribute(ServiceLifetime lifetime, bool optional)
    {
        Lifetime = lifetime;
        Optional = optional;
    }

    /// <summary>
    /// The lifetime of the service, or null for the lifetime that the discovery asks for.
    /// </summary>
    public ServiceLifetime? Lifetime { get; }

    /// <summary>
    /// Whether the service may have no implementation.
    /// </summary>
    public bool Optional { get; }
}
