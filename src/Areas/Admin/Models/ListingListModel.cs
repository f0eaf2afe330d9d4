using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Web.Framework.Models;
using Nop.Services.Configuration;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Marketplace.Walmart.Areas.Admin.Models
{
    /// <summary>
    /// Represents a paged list model for Walmart Listings
    /// </summary>
    public record ListingListModel : BasePagedListModel<ListingModel>
    {
    }
}
