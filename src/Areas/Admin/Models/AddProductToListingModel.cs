/*
 * Carries an account id and a set of chosen product ids that are posted together.
 */
using System.Collections.Generic;
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Marketplace.Walmart.Areas.Admin.Models
{
    public partial record AddProductToListingModel : BaseNopModel
    {
        #region Ctor

        public AddProductToListingModel()
        {
            // Starting empty means a post with no selected ids leaves an empty list, not null.
            SelectedProductIds = [];
        }

        #endregion

        #region Properties

        public int AccountId { get; set; }

        public IList<int> SelectedProductIds { get; set; }

        #endregion

    }
}  
