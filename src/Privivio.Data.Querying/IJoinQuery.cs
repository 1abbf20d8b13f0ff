/*
 * Describes a two-entity join: each side has its own filter and key selector of a shared TKey
 * type, Mapper combines the two sides into TSelect, and CriteriaResult filters that combined
 * value.
 */
namespace Privivio.Data.Querying
{
    using Privivio.Data.Models;
    using System.Linq.Expressions;

    /// <summary>
    /// Untyped base, so Parent and Child can refer to join queries with any type arguments.
    /// </summary>
    public interface IJoinQuery
    {
    }

    public interface IJoinQuery<T1, T2, TKey, TSelect, TFinal> : IJoinQuery where T2 : class, IEntity, new() { 
        IJoinQuery Parent { get; set; }
        IJoinQuery Child { get; }
        Expression<Func<T1, bool>> Criteria1 { get; }
        Expression<Func<T1, TKey>> KeySelector1 { get; }
        Expression<Func<T2, bool>> Criteria2 { get; }
        Expression<Func<T2, TKey>> KeySelector2 { get; }
        Expression<Func<TSelect, bool>> CriteriaResult { get; }
        Expression<Func<T1, T2, TSelect>> Mapper { get; }
    }
}
