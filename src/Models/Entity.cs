/*
 * Gives each new instance a fresh GUID string id, plus creation and update times taken from
 * UtcNow.
 */
using System;

namespace Privivio.Data.Models;

public class Entity : IEntity
{
    public virtual string Id { get; set; } = Guid.NewGuid().ToString();
    public virtual DateTime Creation { get; set; } = DateTime.UtcNow;
    public virtual DateTime Update { get; set; } = DateTime.UtcNow;
}
