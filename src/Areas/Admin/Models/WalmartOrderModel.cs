/*
 * A flattened view of one Walmart order record for admin display, combining the account, the
 * Walmart order identifiers, the linked store order, the import and tracking state, and the last
 * error.
 */
using Nop.Web.Framework.Models;

namespace MelveVo.Plugin.Marketplace.Walmart.Areas.Admin.Models;

public record WalmartOrderModel : BaseNopEntityModel
{
    public int AccountId { get; set; }
    public string AccountName { get; set; }

    public string PurchaseOrderId { get; set; }
    public string CustomerOrderId { get; set; }

    public int OrderId { get; set; }
    public string CustomOrderNumber { get; set; }
    public string StoreName { get; set; }

    public string WalmartStatus { get; set; }
    public string MethodCode { get; set; }

    public DateTime? OrderDate { get; set; }
    public DateTime? ShipBy { get; set; }
    public DateTime? AcknowledgedOn { get; set; }
    public bool CancellationRequested { get; set; }

    /// <summary>
    /// Each status id travels with its text form, and nothing here keeps the pair in step, so the
    /// code that fills the model must set both.
    /// </summary>
    public int ImportStatusId { get; set; }
    public string ImportStatus { get; set; }

    public int TrackingStatusId { get; set; }
    public string TrackingStatus { get; set; }
    public DateTime? NextTrackingAttemptOn { get; set; }
    public string LastError { get; set; }

    public DateTime UpdatedOn { get; set; }
}
