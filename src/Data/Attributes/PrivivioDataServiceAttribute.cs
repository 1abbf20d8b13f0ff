/*
 * Marker attribute that DiscoverPrivivioDataServices scans for; its four constructors pass
 * lifetime, optional, both or neither to ServiceAttribute unchanged.
 */
using Microsoft.Extensions.DependencyInjection;
using Anum.Miscellaneous.Attributes;

namespace Privivio.Data.Attributes;

public class PrivivioDataServiceAttribute: ServiceAttribute
{
    public PrivivioDataServiceAttribute()
    {
        
    }

    public PrivivioDataServiceAttribute(ServiceLifetime lifetime): base(lifetime)
    {
        
    }

    public PrivivioDataServiceAttribute(bool optional): base(optional)
    {
        
    }

    public PrivivioDataServiceAttribute(ServiceLifetime lifetime, bool optional): base(lifetime, optional)
    {
        
    }
}
