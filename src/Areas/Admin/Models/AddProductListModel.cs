using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Marketplace.Walmart.Areas.Admin.Models
{
    public partial record AddProductListModel : BasePagedListModel<AddProductModel>
    {
    }
}
