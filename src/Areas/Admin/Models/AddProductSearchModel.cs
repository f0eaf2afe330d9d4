/*
 * Holds the admin filter for picking products to add to a Walmart account: account id,
 * product-name text, category id and category options, plus paging fields inherited from
 * BaseSearchModel.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Marketplace.Walmart.Areas.Admin.Models;

/// <summary>
/// Represents a add product to Walmart marketplace search model
/// </summary>
public record AddProductSearchModel : BaseSearchModel
{
    #region Properties

    public AddProductSearchModel()
    {
        // Starts as an empty list, never null, so a view can enumerate it.
        AvailableCategories = new List<SelectListItem>();
    }

    public int AccountId { get; set; }

    [NopResourceDisplayName("Admin.Catalog.Products.List.SearchProductName")]
    public string SearchProductName { get; set; }

    [NopResourceDisplayName("Admin.Catalog.Products.List.SearchCategory")]
    public int SearchCategoryId { get; set; }
    public IList<SelectListItem> AvailableCategories { get; set; }

    #endregion
}
