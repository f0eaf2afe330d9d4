// Stand-in for nopCommerce: Nop.Core.BaseEntity.

namespace Nop.Core;

/// <summary>
/// Represents the base class for entities
/// </summary>
public abstract partial class BaseEntity
{
    /// <summary>
    /// Gets or sets the entity identifier
    /// </summary>
    public int Id { get; set; }
}
