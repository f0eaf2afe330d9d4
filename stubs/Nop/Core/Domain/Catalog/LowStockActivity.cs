// Stand-in for nopCommerce: Nop.Core.Domain.Catalog.LowStockActivity.

namespace Nop.Core.Domain.Catalog;

/// <summary>
/// Represents a low stock activity
/// </summary>
public enum LowStockActivity
{
    /// <summary>
    /// Nothing
    /// </summary>
    Nothing = 0
}
