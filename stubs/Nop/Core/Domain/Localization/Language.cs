// Stand-in for nopCommerce: Nop.Core.Domain.Localization.Language.

using Nop.Core.Domain.Stores;

namespace Nop.Core.Domain.Localization;

/// <summary>
/// Represents a language
/// </summary>
public partial class Language : BaseEntity, IStoreMappingSupported
{
    /// <summary>
    /// Gets or sets the name
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the language culture
    /// </summary>
    public string LanguageCulture { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the entity is limited/restricted to certain stores
    /// </summary>
    public bool LimitedToStores { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the language is published
    /// </summary>
    public bool Published { get; set; }

    /// <summary>
    /// Gets or sets the display order
    /// </summary>
    public int DisplayOrder { get; set; }
}
