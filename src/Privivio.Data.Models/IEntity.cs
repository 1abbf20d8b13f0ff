/*
 * Contract for entities: a string Id plus Creation and Update timestamps.
 */
namespace Privivio.Data.Models
{
    using System;

    public interface IEntity
    {
        DateTime Creation { get; set; }
        string Id { get; set; }
        DateTime Update { get; set; }
    }
}
