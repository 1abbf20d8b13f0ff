/*
 * Data-access contract that also exposes a typed Context constrained to IDaoContext.
 */
namespace Privivio.Data
{
    using Privivio.Data.Attributes;
    using Privivio.Data.Querying;
    [PrivivioDataServiceAttribute(true)]
    public interface IDao<TContext> : IDao where TContext : IDaoContext
    {
        TContext Context { get; }
    }
}
