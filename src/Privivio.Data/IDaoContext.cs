namespace Privivio.Data
{
    /// <summary>
    /// Marks the context that an <see cref="IDao{TContext}"/> works on.
    /// </summary>
    public interface IDaoContext
    {
    }
}
