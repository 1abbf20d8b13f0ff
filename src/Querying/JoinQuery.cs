/*
 * Describes a chain of joins as linked nodes. Each node carries filter and key-selector
 * expressions for its two sides and a Mapper that combines a T1 and a T2 into TSelect. ThenJoin
 * appends a node whose left type is this node's TSelect, while TFinal stays fixed along the whole
 * chain. The four-argument class is a terminal node where TSelect is the final type and Child is
 * always null.
 */
using Privivio.Data.Models;
using System;
using System.Linq.Expressions;

namespace Privivio.Data.Querying;

public class JoinQuery<T1, T2, TKey, TSelect, TFinal> : IJoinQuery<T1, T2, TKey, TSelect, TFinal> where T2 : class, IEntity, new()
{
    public IJoinQuery? Parent { get; set; }
    public IJoinQuery? Child { get; private set; }

    /// <inheritdoc/>
    public required Expression<Func<T1, bool>> Criteria1 { get; init; }

    /// <inheritdoc/>
    public required Expression<Func<T1, TKey>> KeySelector1 { get; init; }

    /// <inheritdoc/>
    public required Expression<Func<T2, bool>> Criteria2 { get; init; }

    /// <inheritdoc/>
    public required Expression<Func<T2, TKey>> KeySelector2 { get; init; }

    /// <inheritdoc/>
    public required Expression<Func<TSelect, bool>> CriteriaResult { get; init; }

    /// <inheritdoc/>
    public required Expression<Func<T1, T2, TSelect>> Mapper { get; init; }

    /// <inheritdoc/>
    public IJoinQuery<TSelect, TNext, TNextKey, TNextSelect, TFinal> ThenJoin<TNext, TNextKey, TNextSelect>(IJoinQuery<TSelect, TNext, TNextKey, TNextSelect, TFinal> join) where TNext : class, IEntity, new()
    {
        // Links the nodes in both directions. Calling ThenJoin again replaces Child, but the
        // earlier join keeps its Parent pointing here.
        join.Parent = this;
        Child = join;
        return join;
    }
}


public class JoinQuery<T1, T2, TKey, TSelect> : IJoinQuery<T1, T2, TKey, TSelect, TSelect> where T2 : class, IEntity, new()
{
    public IJoinQuery? Parent { get; set; }
    public IJoinQuery? Child => null;

    /// <inheritdoc/>
    public required Expression<Func<T1, bool>> Criteria1 { get; init; }

    /// <inheritdoc/>
    public required Expression<Func<T1, TKey>> KeySelector1 { get; init; }

    /// <inheritdoc/>
    public required Expression<Func<T2, bool>> Criteria2 { get; init; }

    /// <inheritdoc/>
    public required Expression<Func<T2, TKey>> KeySelector2 { get; init; }

    /// <inheritdoc/>
    public required Expression<Func<TSelect, bool>> CriteriaResult { get; init; }

    /// <inheritdoc/>
    public required Expression<Func<T1, T2, TSelect>> Mapper { get; init; }
}
