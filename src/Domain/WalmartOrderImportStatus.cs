namespace MelveVo.Plugin.Marketplace.Walmart.Domain;

/// <summary>
/// Represents the import status of a Walmart order
/// </summary>
public enum WalmartOrderImportStatus
{
    /// <summary>
    /// Imported as a store order
    /// </summary>
    Imported = 1,

    /// <summary>
    /// Not imported on purpose
    /// </summary>
    Skipped = 2,

    /// <summary>
    /// Not imported: a line could not be mapped to a product
    /// </summary>
    Error = 3,

    /// <summary>
    /// Not imported: the import threw an error
    /// </summary>
    Failed = 4
}
