/*
 * Reflection filters that split a type's public properties that have a setter into entity-typed,
 * entity-collection and all other properties, for EntityMapper's cached lists.
 */
using Privivio.Data.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Privivio.Data;

internal static class TypeHelper
{
    /// <summary>
    /// Matches by assignability, so a List&lt;Entity&gt; property qualifies through IEnumerable
    /// covariance while a string property does not.
    /// </summary>
    public static List<PropertyInfo> EntityListWritableProperties(this Type type)
    {
        return type.GetProperties()
            .Where(p =>
                p.CanWrite
                && typeof(IEnumerable<IEntity>).IsAssignableFrom(p.PropertyType)
            ).ToList();
    }

    public static List<PropertyInfo> EntityWritableProperties(this Type type)
    {
        return type.GetProperties()
            .Where(p =>
                p.CanWrite
                && typeof(IEntity).IsAssignableFrom(p.PropertyType)
            ).ToList();
    }

    /// <summary>
    /// Entity's Id, Creation and Update land here, as does an object-typed property, since IEntity
    /// is not assignable from object.
    /// </summary>
    public static List<PropertyInfo> NotIEntityWritableProperties(this Type type)
    {
        return type.GetProperties()
            .Where(p =>
                p.CanWrite
                && !typeof(IEntity).IsAssignableFrom(p.PropertyType)
                && !typeof(IEnumerable<IEntity>).IsAssignableFrom(p.PropertyType)
            ).ToList();
    }
}
