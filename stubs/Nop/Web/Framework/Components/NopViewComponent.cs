// Stand-in for nopCommerce: Nop.Web.Framework.Components.NopViewComponent.

using Microsoft.AspNetCore.Mvc;

namespace Nop.Web.Framework.Components;

/// <summary>
/// Base class for view components in nopCommerce
/// </summary>
public abstract partial class NopViewComponent : ViewComponent;
