using MelveVo.Plugin.Marketplace.Walmart.Domain;
using Nop.Data;

namespace MelveVo.Plugin.Marketplace.Walmart.Services;

/// <summary>
/// Represents the Walmart order service
/// </summary>
public class WalmartOrderService
{
    #region Fields

    protected readonly IRepository<WalmartOrder> _walmartOrderRepository;
    protected readonly IRepository<WalmartOrderItem> _walmartOrderItemRepository;

    #endregion

    #region Ctor

    public WalmartOrderService(IRepository<WalmartOrder> walmartOrderRepository,
        IRepository<WalmartOrderItem> walmartOrderItemRepository)
    {
        _walmartOrderRepository = walmartOrderRepository;
        _walmartOrderItemRepository = walmartOrderItemRepository;
    }

    #endregion

    #region Methods

    #region Orders

    /// <summary>
    /// Gets Walmart order records by identifiers
    /// </summary>
    /// <param name="ids">Record identifiers</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the records</returns>
    public virtual async Task<IList<WalmartOrder>> GetByIdsAsync(IList<int> ids)
    {
        return await _walmartOrderRepository.GetByIdsAsync(ids);
    }

    /// <summary>
    /// Gets the Walmart order record of a store order
    /// </summary>
    /// <param name="orderId">Store order identifier</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the record, null when none</returns>
    public virtual async Task<WalmartOrder> GetByOrderIdAsync(int orderId)
    {
        //records of orders that were not imported have no store order
        if (orderId <= 0)
            return null;

        return await _walmartOrderRepository.Table
            .Where(record => record.OrderId == orderId)
            .OrderBy(record => record.Id)
            .FirstOrDefaultAsync();
    }

    /// <summary>
    /// Gets a Walmart order record by purchase order identifier
    /// </summary>
    /// <param name="purchaseOrderId">Walmart purchase order identifier</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the record, null when none</returns>
    public virtual async Task<WalmartOrder> GetByPurchaseOrderIdAsync(string purchaseOrderId)
    {
        return await _walmartOrderRepository.Table
            .Where(record => record.PurchaseOrderId == purchaseOrderId)
            .OrderBy(record => record.Id)
            .FirstOrDefaultAsync();
    }

    /// <summary>
    /// Gets Walmart order records by purchase order identifiers
    /// </summary>
    /// <param name="purchaseOrderIds">Walmart purchase order identifiers</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the records keyed by purchase order identifier</returns>
    public virtual async Task<IDictionary<string, WalmartOrder>> GetByPurchaseOrderIdsAsync(IList<string> purchaseOrderIds)
    {
        var ids = purchaseOrderIds.Where(id => !string.IsNullOrWhiteSpace(id)).Select(id => id.Trim()).Distinct().ToList();
        var records = await _walmartOrderRepository.GetAllAsync(query => query.Where(record => ids.Contains(record.PurchaseOrderId)));

        return records.ToDictionary(record => record.PurchaseOrderId);
    }

    /// <summary>
    /// Gets the imported orders whose tracking is to be sent: pending ones, and failed ones whose retry time has come
    /// </summary>
    /// <param name="accountId">Account identifier</param>
    /// <param name="utcNow">Current date and time (UTC)</param>
    /// <param name="count">Maximum number of records</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the records</returns>
    public virtual async Task<IList<WalmartOrder>> GetOrdersForTrackingAsync(int accountId, DateTime utcNow, int count)
    {
        var pending = (int)WalmartTrackingStatus.Pending;
        var failed = (int)WalmartTrackingStatus.Failed;

        return await _walmartOrderRepository.GetAllAsync(query => query
            .Where(record => record.AccountId == accountId && record.OrderId > 0
                && (record.TrackingStatusId == pending
                    || (record.TrackingStatusId == failed && (!record.NextTrackingAttemptOnUtc.HasValue || record.NextTrackingAttemptOnUtc <= utcNow))))
            .OrderBy(record => record.Id)
            .Take(count));
    }

    /// <summary>
    /// Gets the imported orders placed before a date whose buyer personal data is not removed yet
    /// </summary>
    /// <param name="olderThanUtc">Date and time (UTC)</param>
    /// <param name="count">Maximum number of records</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the records</returns>
    public virtual async Task<IList<WalmartOrder>> GetOrdersForPiiCleanupAsync(DateTime olderThanUtc, int count)
    {
        var imported = (int)WalmartOrderImportStatus.Imported;

        return await _walmartOrderRepository.GetAllAsync(query => query
            .Where(record => record.ImportStatusId == imported && record.OrderId > 0
                && !record.PiiDeletedOnUtc.HasValue
                && (record.OrderDateUtc ?? record.CreatedOnUtc) < olderThanUtc)
            .OrderBy(record => record.Id)
            .Take(count));
    }

    /// <summary>
    /// Inserts a Walmart order record
    /// </summary>
    /// <param name="record">Record</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    public virtual async Task InsertAsync(WalmartOrder record)
    {
        await _walmartOrderRepository.InsertAsync(record);
    }

    /// <summary>
    /// Updates a Walmart order record
    /// </summary>
    /// <param name="record">Record</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    public virtual async Task UpdateAsync(WalmartOrder record)
    {
        await _walmartOrderRepository.UpdateAsync(record);
    }

    /// <summary>
    /// Deletes a Walmart order record with its lines
    /// </summary>
    /// <param name="record">Record</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    public virtual async Task DeleteAsync(WalmartOrder record)
    {
        await _walmartOrderItemRepository.DeleteAsync(item => item.WalmartOrderId == record.Id);
        await _walmartOrderRepository.DeleteAsync(record);
    }

    #endregion

    #region Items

    /// <summary>
    /// Gets the lines of a Walmart order record
    /// </summary>
    /// <param name="walmartOrderId">Record identifier</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the lines</returns>
    public virtual async Task<IList<WalmartOrderItem>> GetItemsAsync(int walmartOrderId)
    {
        return await _walmartOrderItemRepository.GetAllAsync(query => query
            .Where(item => item.WalmartOrderId == walmartOrderId)
            .OrderBy(item => item.Id));
    }

    /// <summary>
    /// Inserts a Walmart order line
    /// </summary>
    /// <param name="item">Line</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    public virtual async Task InsertItemAsync(WalmartOrderItem item)
    {
        await _walmartOrderItemRepository.InsertAsync(item);
    }

    /// <summary>
    /// Updates a Walmart order line
    /// </summary>
    /// <param name="item">Line</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    public virtual async Task UpdateItemAsync(WalmartOrderItem item)
    {
        await _walmartOrderItemRepository.UpdateAsync(item);
    }

    #endregion

    #endregion
}
