using MelveVo.Plugin.Marketplace.Walmart.Domain;
using Nop.Data;

namespace MelveVo.Plugin.Marketplace.Walmart.Services;

/// <summary>
/// Represents the Walmart log service
/// </summary>
public class WalmartLogService
{
    #region Fields

    protected readonly IRepository<WalmartLog> _logRepository;

    #endregion

    #region Ctor

    public WalmartLogService(IRepository<WalmartLog> logRepository)
    {
        _logRepository = logRepository;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Shortens a text to a maximum length
    /// </summary>
    /// <param name="value">Text</param>
    /// <param name="maxLength">Maximum length</param>
    /// <returns>The text, cut at the maximum length when longer</returns>
    public static string Truncate(string value, int maxLength)
    {
        return string.IsNullOrEmpty(value) || value.Length <= maxLength ? value : value[..maxLength];
    }

    /// <summary>
    /// Writes a log record
    /// </summary>
    /// <param name="account">Account; null when the record is about no account</param>
    /// <param name="type">Log type</param>
    /// <param name="level">Log level</param>
    /// <param name="message">Message</param>
    /// <param name="details">Details</param>
    /// <param name="orderId">Store order identifier</param>
    /// <param name="productId">Product identifier</param>
    /// <param name="sku">Reference: seller SKU, purchase order identifier or feed identifier</param>
    /// <param name="purchaseOrderId">Walmart purchase order identifier; the reference when no SKU is passed</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    public virtual async Task LogAsync(WalmartAccount account, WalmartLogType type, WalmartLogLevel level, string message,
        string details = null, int orderId = 0, int productId = 0, string sku = null, string purchaseOrderId = null)
    {
        await _logRepository.InsertAsync(new WalmartLog
        {
            AccountId = account?.Id ?? 0,
            LogType = type,
            LogLevel = level,
            OrderId = orderId,
            ProductId = productId,
            Sku = sku ?? purchaseOrderId,
            Message = message,
            Details = details,
            CreatedOnUtc = DateTime.UtcNow
        });
    }

    /// <summary>
    /// Counts the log records of a store order
    /// </summary>
    /// <param name="orderId">Store order identifier</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the number of records</returns>
    public virtual async Task<int> CountByOrderAsync(int orderId)
    {
        return await _logRepository.Table.CountAsync(log => log.OrderId == orderId);
    }

    /// <summary>
    /// Counts the log records of a product
    /// </summary>
    /// <param name="productId">Product identifier</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the number of records</returns>
    public virtual async Task<int> CountByProductAsync(int productId)
    {
        return await _logRepository.Table.CountAsync(log => log.ProductId == productId);
    }

    /// <summary>
    /// Deletes the log records created before a date
    /// </summary>
    /// <param name="olderThanUtc">Date and time (UTC)</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the number of deleted records</returns>
    public virtual async Task<int> DeleteOlderThanAsync(DateTime olderThanUtc)
    {
        return await _logRepository.DeleteAsync(log => log.CreatedOnUtc < olderThanUtc);
    }

    #endregion
}
