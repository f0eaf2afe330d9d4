/*
 * One grid row for the paged list in AddProductListModel, with name, SKU, GTIN, a published state
 * and an IsListed flag; Id comes from the nopCommerce base entity model.
 */
using FluentValidation;
using Nop.Web.Framework;
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Marketplace.Walmart.Areas.Admin.Models
{
    public partial record AddProductModel : BaseNopEntityModel
    {
        #region Properties
        public string Name { get; set; }

        public string Sku { get; set; }

        public string Gtin { get; set; }

        public bool Published { get; set; }

        public bool IsListed { get; set; }
        #endregion
    }
}
