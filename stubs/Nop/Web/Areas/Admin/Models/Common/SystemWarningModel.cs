// Stand-in for nopCommerce: Nop.Web.Areas.Admin.Models.Common.SystemWarningModel.

using Nop.Web.Framework.Models;

namespace Nop.Web.Areas.Admin.Models.Common;

/// <summary>
/// Represents a system warning model
/// </summary>
public partial record SystemWarningModel : BaseNopModel
{
    /// <summary>
    /// Gets or sets the warning level
    /// </summary>
    public SystemWarningLevel Level { get; set; }

    /// <summary>
    /// Gets or sets the warning text
    /// </summary>
    public string Text { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the text is shown without HTML encoding
    /// </summary>
    public bool DontEncode { get; set; }
}
