/*
 * Carries one Walmart listing row for the admin grid: its account, product and combination,
 * identifiers, status texts, last price and quantity, last error and retry timing; it only holds
 * data.
 */
using System;
using Nop.Core;
using Nop.Web.Framework.Models;
 using Nop.Web.Framework.Mvc.ModelBinding;

namespace MelveVo.Plugin.Marketplace.Walmart.Areas.Admin.Models
{
   public record ListingModel : BaseNopEntityModel
    {
        public int AccountId { get; set; }
        public int ProductId { get; set; }
        public string ProductName { get; set; }
        public int CombinationId { get; set; }
        public string Sku { get; set; }
        public string Gtin { get; set; }
        public string Wpid { get; set; }
        public string ItemUrl { get; set; }
        public bool InFeed { get; set; }
        public int StatusId { get; set; }
        public string Status { get; set; }
        public string PublishedStatus { get; set; }
        public string LifecycleStatus { get; set; }
        /// <summary>
        /// LastPrice is a string, so it is shown as stored rather than formatted here.
        /// </summary>
        public string LastPrice { get; set; }
        public int? LastQuantity { get; set; }
        public string LastError { get; set; }
        public string LastReasons { get; set; }
        public int Attempts { get; set; }
        /// <summary>
        /// These three timestamps may be null, while UpdatedOn always holds a value.
        /// </summary>
        public DateTime? NextAttemptOn { get; set; }
        public DateTime? SubmittedOn { get; set; }
        public DateTime? LastStatusCheck { get; set; }
        public DateTime UpdatedOn { get; set; }
    }
}
