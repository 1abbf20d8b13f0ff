namespace Privivio.Data.Attributes
{
    using Anum.Miscellaneous.Attributes;
    using Microsoft.Extensions.DependencyInjection;

    /// <summary>
    /// Represents a service which data are gathered by a Privivio.
    /// </summary>
    public class PrivivioDataService : ServiceAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PrivivioDataService"/> class.
        /// </summary>
        public PrivivioDataService() : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PrivivioDataService"/> class.
        /// </summary>
        /// <param name="lifetime">Lifetime of the dependency injection.</param>
        public PrivivioDataService(ServiceLifetime lifetime) : base(lifetime)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PrivivioDataService"/> class.
        /// </summary>
        /// <param name="optional">Optional service.</param>
        public PrivivioDataService(bool optional) : base(optional)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PrivivioDataService"/> class.
        /// </summary>
        /// <param name="lifetime">Lifetime of the dependency injection.</param>
        /// <param name="optional">Optional service.</param>
        public PrivivioDataService(ServiceLifetime lifetime, bool optional) : base(lifetime, optional)
        {
        }
    }
}
