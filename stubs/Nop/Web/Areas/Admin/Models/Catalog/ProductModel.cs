// Stand-in for nopCommerce: Nop.Web.Areas.Admin.Models.Catalog.ProductModel.

using Nop.Web.Framework.Models;

namespace Nop.Web.Areas.Admin.Models.Catalog;

/// <summary>
/// Represents a product model (the admin product page passes it to its widget zones)
/// </summary>
public partial record ProductModel : BaseNopEntityModel;
