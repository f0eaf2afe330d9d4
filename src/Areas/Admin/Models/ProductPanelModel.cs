/*
 * Two nested view models for a product's panel. ProductPanelModel holds the product's id, name and
 * log count, plus one ProductPanelAccountModel per account. Each account entry holds its listings
 * and an optional ineligibility reason. Both constructors start the lists empty, so views can
 * iterate them before anything is added.
 */
using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Marketplace.Walmart.Areas.Admin.Models;

public record ProductPanelModel : BaseNopModel
{
    #region Ctor

    public ProductPanelModel()
    {
        Accounts = new List<ProductPanelAccountModel>();
    }

    #endregion

    #region Properties

    public int ProductId { get; set; }
    public string ProductName { get; set; }
    public int LogCount { get; set; }
    public IList<ProductPanelAccountModel> Accounts { get; set; }

    #endregion
}

public record ProductPanelAccountModel : BaseNopModel
{
    #region Ctor

    public ProductPanelAccountModel()
    {
        Listings = new List<ListingModel>();
    }

    #endregion

    #region Properties

    public int AccountId { get; set; }
    public string AccountName { get; set; }
    public string? IneligibilityReason { get; set; }
    public IList<ListingModel> Listings { get; set; }

    #endregion
}
