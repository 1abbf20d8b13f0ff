/*
 * Copies property values from one TM instance onto another by reflection. The property lists are
 * built once per closed TM type by the TypeHelper filters and reused by every call. Map always
 * copies the plain properties, and copies entity-typed and entity-collection properties only when
 * asked, so a caller can update scalar fields without replacing related objects.
 */
using Privivio.Data.Models;
using System.Collections.Generic;
using System.Reflection;

namespace Privivio.Data;

public static class EntityMapper<TM> where TM : class, IEntity
{
    private static readonly List<PropertyInfo> _properties = typeof(TM).NotIEntityWritableProperties();
    private static readonly List<PropertyInfo> _entityProperties = typeof(TM).EntityWritableProperties();
    private static readonly List<PropertyInfo> _entityListProperties = typeof(TM).EntityListWritableProperties();

    /// <summary>
    /// Mutates and returns the same destination object; values are assigned, not cloned, so
    /// reference-typed values end up shared by both objects.
    /// </summary>
    public static TM Map(TM origin, TM destination, bool mapEntities = false)
    {

        // Map all non IEntity properties 
        foreach (var p in _properties)
        {
            var value = p.GetValue(origin);
            p.SetValue(destination, value);
        }

        // Map all IEntity properties if true
        if (!mapEntities)
            return destination;

        MapIEntityProperties(origin, destination, _entityProperties, _entityListProperties);

        return destination;
    }

    private static void MapIEntityProperties(TM origin, TM destination, List<PropertyInfo> entityProperties, List<PropertyInfo> entityListProperties)
    {
        foreach (var p in entityProperties)
        {
            var value = p.GetValue(origin);
            p.SetValue(destination, value);
        }

        foreach (var p in entityListProperties)
        {
            var value = p.GetValue(origin);
            p.SetValue(destination, value);
        }
    }
}
