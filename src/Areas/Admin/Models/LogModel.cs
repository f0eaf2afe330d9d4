/*
 * Describes one log entry for admin display: account and store names, type and level each held as
 * an id and a text, optional order and product references, then the message, details and creation
 * time.
 */
using System;
using Nop.Core.Domain.Catalog;
using Nop.Core.Domain.Orders;
using Nop.Web.Framework;
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Marketplace.Walmart.Areas.Admin.Models
{
    public partial record LogModel : BaseNopEntityModel
    {
        #region Properties
        /// <summary>
        /// Each caption is looked up by this resource key, so the key needs a matching locale
        /// resource to show readable text.
        /// </summary>
        [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Log.Account")]
        public string AccountName { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Log.Store")]
        public string StoreName { get; set; }

        /// <summary>
        /// The id carries no display label and LogType holds the text that is shown; LogLevelId and
        /// LogLevel split the same way.
        /// </summary>
        public int LogTypeId { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Log.LogType")]
        public string LogType { get; set; }

        public int LogLevelId { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Log.LogLevel")]
        public string LogLevel { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Log.OrderId")]
        public int OrderId { get; set; }

        /// <summary>
        /// Unlabelled companion to OrderId that keeps the order number as text beside the numeric
        /// id.
        /// </summary>
        public string CustomOrderNumber { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Log.ProductId")]
        public int ProductId { get; set; }

        public string ProductName { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Log.Sku")]
        public string Sku { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Log.Message")]
        public string Message { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Log.Details")]
        public string Details { get; set; }

        [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Log.CreatedOn")]
        public DateTime CreatedOn { get; set; }
        #endregion
    }
}
