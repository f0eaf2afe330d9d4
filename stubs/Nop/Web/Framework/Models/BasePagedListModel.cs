// Stand-in for nopCommerce: Nop.Web.Framework.Models.BasePagedListModel<T>.

namespace Nop.Web.Framework.Models;

/// <summary>
/// Represents the base paged list model
/// </summary>
/// <typeparam name="T">Type of the model</typeparam>
public abstract partial record BasePagedListModel<T> : BaseNopModel where T : BaseNopModel;
