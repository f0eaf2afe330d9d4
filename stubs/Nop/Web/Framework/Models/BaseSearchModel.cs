// Stand-in for nopCommerce: Nop.Web.Framework.Models.BaseSearchModel.

namespace Nop.Web.Framework.Models;

/// <summary>
/// Represents base search model
/// </summary>
public abstract partial record BaseSearchModel : BaseNopModel;
