// Stand-in for nopCommerce: Nop.Web.Framework.Models.BaseNopModel.

namespace Nop.Web.Framework.Models;

/// <summary>
/// Represents base nopCommerce model
/// </summary>
public partial record BaseNopModel;
