/*
 * Describes one navigation to load as a chain, where each node links to the next through
 * ThenIncludeInformation. GetOriginType and GetIncludeType report the type arguments GetExpression
 * needs to return its typed expression.
 */
namespace Privivio.Data.Querying
{
    using System.Linq.Expressions;

    public interface IIncludeInformation
    {
        bool AsSplitQuery { get; set; }
        IIncludeInformation ThenIncludeInformation { get; set; }

        Expression<Func<TOrigin, TInclude>> GetExpression<TOrigin, TInclude>();

        Type GetIncludeType();

        Type GetOriginType();
    }

    public interface IIncludeInformation<TInclude> : IIncludeInformation
    {
        IIncludeInformation<TRequestedInclude> ThenInclude<TRequestedInclude>(
            Expression<Func<TInclude, TRequestedInclude>> expression);
    }
}
