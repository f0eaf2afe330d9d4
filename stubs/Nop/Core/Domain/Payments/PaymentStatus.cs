// Stand-in for nopCommerce: Nop.Core.Domain.Payments.PaymentStatus.

namespace Nop.Core.Domain.Payments;

/// <summary>
/// Represents a payment status enumeration
/// </summary>
public enum PaymentStatus
{
    /// <summary>
    /// Paid
    /// </summary>
    Paid = 30
}
