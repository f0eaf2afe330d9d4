/*
 * Carries one marketplace seller account's settings between the admin edit form and the code that
 * binds it. It covers credentials and the sandbox switch, the owning store, listing, price and
 * stock rules, order import and cancellation, and tracking upload. Each choice field holds an id
 * or code, and a paired Available list, empty until something fills it, supplies the dropdown
 * options. A posted value shows as selected only when it matches one option's Value string. Field
 * labels come from resource keys named in the attributes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Web.Framework.Mvc.ModelBinding;
using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Marketplace.Walmart.Areas.Admin.Models;

/// <summary>
/// Represents a Walmart marketplace account model.
/// </summary>
public record AccountModel : BaseNopEntityModel
{
    #region Properties

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Account.Fields.Name")]
    public string Name { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Account.Fields.Active")]
    public bool Active { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Account.Fields.StoreId")]
    public int StoreId { get; set; }

    /// <summary>
    /// Starts as an empty list so a view can enumerate it even when nothing has filled it; StoreId
    /// is matched against each item's Value string to mark the selection.
    /// </summary>
    public IList<SelectListItem> AvailableStores { get; set; } = new List<SelectListItem>();

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Account.Fields.DisplayOrder")]
    public int DisplayOrder { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Account.Fields.ClientId")]
    public string ClientId { get; set; }

    /// <summary>
    /// DataType.Password makes editor helpers render a password input; NoTrim keeps leading or
    /// trailing spaces that the binder would otherwise strip, since the secret must be sent exactly
    /// as typed.
    /// </summary>
    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Account.Fields.ClientSecret")]
    [DataType(DataType.Password)]
    [NoTrim]
    public string ClientSecret { get; set; }

    /// <summary>
    /// Has no label resource and no link to ClientSecret inside this model, so whatever sets it
    /// must keep it in step with the stored secret.
    /// </summary>
    public bool HasClientSecret { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Account.Fields.ConsumerChannelType")]
    public string ConsumerChannelType { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Account.Fields.UseSandbox")]
    public bool UseSandbox { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Account.Fields.Scopes")]
    public string Scopes { get; set; }

    /// <summary>
    /// Holds the numeric id of the chosen mode while its label key says ListingMode; the Value
    /// strings in AvailableListingModes must parse to an int for this to bind on post.
    /// </summary>
    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Account.Fields.ListingMode")]
    public int ListingModeId { get; set; }

    public IList<SelectListItem> AvailableListingModes { get; set; } = new List<SelectListItem>();

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Account.Fields.ProductKey")]
    public int ProductKeyId { get; set; }

    public IList<SelectListItem> AvailableProductKeys { get; set; } = new List<SelectListItem>();

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Account.Fields.SkuPrefix")]
    public string SkuPrefix { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Account.Fields.DefaultShippingWeight")]
    public decimal DefaultShippingWeight { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Account.Fields.UploadPrices")]
    public bool UploadPrices { get; set; }

    /// <summary>
    /// Decimal, so a fractional percentage such as 2.5 binds without rounding.
    /// </summary>
    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Account.Fields.PriceMarkupPercent")]
    public decimal PriceMarkupPercent { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Account.Fields.UploadQuantities")]
    public bool UploadQuantities { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Account.Fields.QuantityReserve")]
    public int QuantityReserve { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Account.Fields.MaxQuantity")]
    public int MaxQuantity { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Account.Fields.DefaultQuantity")]
    public int DefaultQuantity { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Account.Fields.ImportOrders")]
    public bool ImportOrders { get; set; }

    /// <summary>
    /// UIHint picks the DateTimeNullable editor template; being nullable, an empty field binds to
    /// null instead of failing validation.
    /// </summary>
    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Account.Fields.ImportOrdersFrom")]
    [UIHint("DateTimeNullable")]
    public DateTime? ImportOrdersFrom { get; set; }

    /// <summary>
    /// Has no UIHint, so it renders with the default template for a nullable DateTime.
    /// </summary>
    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Account.Fields.LastOrdersSync")]
    public DateTime? LastOrdersSync { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Account.Fields.UseOneCustomerForAllOrders")]
    public bool UseOneCustomerForAllOrders { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Account.Fields.VirtualCustomerEmail")]
    public string VirtualCustomerEmail { get; set; }

    /// <summary>
    /// Same pattern as ListingModeId: an int id whose options come from
    /// AvailableUnknownProductBehaviours.
    /// </summary>
    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Account.Fields.UnknownProductBehaviour")]
    public int UnknownProductBehaviourId { get; set; }

    public IList<SelectListItem> AvailableUnknownProductBehaviours { get; set; } = new List<SelectListItem>();

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Account.Fields.AcceptCancellationRequests")]
    public bool AcceptCancellationRequests { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Account.Fields.CancelOnWalmart")]
    public bool CancelOnWalmart { get; set; }

    /// <summary>
    /// A string code rather than an int id; the selection is found by comparing it with each
    /// option's Value string in AvailableCancellationReasonCodes.
    /// </summary>
    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Account.Fields.CancellationReasonCode")]
    public string CancellationReasonCode { get; set; }

    public IList<SelectListItem> AvailableCancellationReasonCodes { get; set; } = new List<SelectListItem>();

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Account.Fields.UploadTracking")]
    public bool UploadTracking { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Account.Fields.DefaultCarrier")]
    public string DefaultCarrier { get; set; }

    [NopResourceDisplayName("Admin.MelveVo.Plugin.Marketplace.Walmart.Account.Fields.CarrierMapping")]
    public string CarrierMapping { get; set; }

    /// <summary>
    /// StoreName, ListingMode and ListingCounts carry no label resource and are plain strings,
    /// separate from the StoreId and ListingModeId that the form edits.
    /// </summary>
    public string StoreName { get; set; }

    public string ListingMode { get; set; }

    public string ListingCounts { get; set; }

    #endregion
}
