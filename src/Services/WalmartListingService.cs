using MelveVo.Plugin.Marketplace.Walmart.Domain;
using Nop.Core.Domain.Catalog;
using Nop.Data;

namespace MelveVo.Plugin.Marketplace.Walmart.Services;

/// <summary>
/// Represents the Walmart listing service
/// </summary>
public class WalmartListingService
{
    #region Fields

    protected readonly IRepository<Product> _productRepository;
    protected readonly IRepository<WalmartListing> _listingRepository;

    #endregion

    #region Ctor

    public WalmartListingService(IRepository<Product> productRepository,
        IRepository<WalmartListing> listingRepository)
    {
        _productRepository = productRepository;
        _listingRepository = listingRepository;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Gets the listing of a product or attribute combination
    /// </summary>
    /// <param name="accountId">Account identifier</param>
    /// <param name="productId">Product identifier</param>
    /// <param name="combinationId">Attribute combination identifier; 0 for the product itself</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the listing, null when none</returns>
    public virtual async Task<WalmartListing> GetListingAsync(int accountId, int productId, int combinationId = 0)
    {
        return await _listingRepository.Table
            .Where(listing => listing.AccountId == accountId && listing.ProductId == productId && listing.CombinationId == combinationId)
            .OrderBy(listing => listing.Id)
            .FirstOrDefaultAsync();
    }

    /// <summary>
    /// Gets a listing by its seller SKU
    /// </summary>
    /// <param name="accountId">Account identifier</param>
    /// <param name="sku">Seller SKU</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the listing, null when none</returns>
    public virtual async Task<WalmartListing> GetListingBySkuAsync(int accountId, string sku)
    {
        return await _listingRepository.Table
            .Where(listing => listing.AccountId == accountId && listing.Sku == sku)
            .OrderBy(listing => listing.Id)
            .FirstOrDefaultAsync();
    }

    /// <summary>
    /// Gets the listings with the passed seller SKUs
    /// </summary>
    /// <param name="accountId">Account identifier</param>
    /// <param name="skus">Seller SKUs</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the listings</returns>
    public virtual async Task<IList<WalmartListing>> GetListingsBySkusAsync(int accountId, IList<string> skus)
    {
        return await _listingRepository.GetAllAsync(query => query
            .Where(listing => listing.AccountId == accountId && skus.Contains(listing.Sku))
            .OrderBy(listing => listing.Id));
    }

    /// <summary>
    /// Gets listings by identifiers
    /// </summary>
    /// <param name="listingIds">Listing identifiers</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the listings</returns>
    public virtual async Task<IList<WalmartListing>> GetListingsByIdsAsync(IList<int> listingIds)
    {
        return await _listingRepository.GetByIdsAsync(listingIds);
    }

    /// <summary>
    /// Gets the listings of a product
    /// </summary>
    /// <param name="productId">Product identifier</param>
    /// <param name="accountId">Account identifier</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the listings</returns>
    public virtual async Task<IList<WalmartListing>> GetListingsByProductAsync(int productId, int accountId)
    {
        return await _listingRepository.GetAllAsync(query => query
            .Where(listing => listing.ProductId == productId && listing.AccountId == accountId)
            .OrderBy(listing => listing.CombinationId)
            .ThenBy(listing => listing.Id));
    }

    /// <summary>
    /// Gets the listings waiting for an item feed
    /// </summary>
    /// <param name="accountId">Account identifier</param>
    /// <param name="feedId">Feed identifier</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the listings</returns>
    public virtual async Task<IList<WalmartListing>> GetListingsByFeedIdAsync(int accountId, string feedId)
    {
        return await _listingRepository.GetAllAsync(query => query
            .Where(listing => listing.AccountId == accountId && listing.FeedId == feedId)
            .OrderBy(listing => listing.Id));
    }

    /// <summary>
    /// Gets the listings to upload: pending ones, and failed ones whose retry time has come
    /// </summary>
    /// <param name="accountId">Account identifier</param>
    /// <param name="utcNow">Current date and time (UTC)</param>
    /// <param name="count">Maximum number of listings</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the listings</returns>
    public virtual async Task<IList<WalmartListing>> GetListingsToUploadAsync(int accountId, DateTime utcNow, int count)
    {
        var pending = (int)WalmartListingStatus.Pending;
        var error = (int)WalmartListingStatus.Error;

        return await _listingRepository.GetAllAsync(query => query
            .Where(listing => listing.AccountId == accountId
                && (listing.StatusId == pending
                    || (listing.StatusId == error && (!listing.NextAttemptOnUtc.HasValue || listing.NextAttemptOnUtc <= utcNow))))
            .OrderBy(listing => listing.Id)
            .Take(count));
    }

    /// <summary>
    /// Gets the listings on Walmart (no feed in flight) whose status was not checked since a date, least recently checked first
    /// </summary>
    /// <param name="accountId">Account identifier</param>
    /// <param name="checkedBeforeUtc">Date and time (UTC) of the last check to refresh before</param>
    /// <param name="count">Maximum number of listings</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the listings</returns>
    public virtual async Task<IList<WalmartListing>> GetListingsToRefreshAsync(int accountId, DateTime checkedBeforeUtc, int count)
    {
        var statusIds = new[] { (int)WalmartListingStatus.Submitted, (int)WalmartListingStatus.Published, (int)WalmartListingStatus.NotPublished };

        return await _listingRepository.GetAllAsync(query => query
            .Where(listing => listing.AccountId == accountId
                && statusIds.Contains(listing.StatusId)
                && (listing.FeedId == null || listing.FeedId == string.Empty)
                && (!listing.LastStatusCheckUtc.HasValue || listing.LastStatusCheckUtc < checkedBeforeUtc))
            .OrderBy(listing => listing.LastStatusCheckUtc)
            .ThenBy(listing => listing.Id)
            .Take(count));
    }

    /// <summary>
    /// Gets a page of the listings live on Walmart, for the price and quantity synchronization
    /// </summary>
    /// <param name="accountId">Account identifier</param>
    /// <param name="afterId">Identifier of the last listing of the previous page (0 for the first page)</param>
    /// <param name="pageSize">Page size</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the listings in identifier order</returns>
    public virtual async Task<IList<WalmartListing>> GetPriceQuantityListingsAsync(int accountId, int afterId, int pageSize)
    {
        var statusIds = new[] { (int)WalmartListingStatus.Submitted, (int)WalmartListingStatus.Published, (int)WalmartListingStatus.NotPublished };

        return await _listingRepository.GetAllAsync(query => query
            .Where(listing => listing.AccountId == accountId
                && listing.Id > afterId
                && statusIds.Contains(listing.StatusId)
                && ((listing.Wpid != null && listing.Wpid != string.Empty) || listing.FeedId == null || listing.FeedId == string.Empty))
            .OrderBy(listing => listing.Id)
            .Take(pageSize));
    }

    /// <summary>
    /// Gets the identifiers of the item feeds submitted listings wait for, oldest first
    /// </summary>
    /// <param name="accountId">Account identifier</param>
    /// <param name="count">Maximum number of feeds</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the feed identifiers</returns>
    public virtual async Task<IList<string>> GetSubmittedFeedIdsAsync(int accountId, int count)
    {
        var submitted = (int)WalmartListingStatus.Submitted;

        return await _listingRepository.Table
            .Where(listing => listing.AccountId == accountId && listing.StatusId == submitted
                && listing.FeedId != null && listing.FeedId != string.Empty)
            .GroupBy(listing => listing.FeedId)
            .OrderBy(group => group.Min(listing => listing.Id))
            .Select(group => group.Key)
            .Take(count)
            .ToListAsync();
    }

    /// <summary>
    /// Gets the identifiers of the published simple products that have no listing row for the account yet
    /// </summary>
    /// <param name="account">Account</param>
    /// <param name="count">Maximum number of products</param>
    /// <returns>A task that represents the asynchronous operation; the task result contains the product identifiers</returns>
    public virtual async Task<IList<int>> GetProductIdsToListAsync(WalmartAccount account, int count)
    {
        var simpleProduct = (int)ProductType.SimpleProduct;
        var listings = _listingRepository.Table.Where(listing => listing.AccountId == account.Id);

        return await _productRepository.Table
            .Where(product => !product.Deleted && product.Published && product.VisibleIndividually
                && product.ProductTypeId == simpleProduct
                && !listings.Any(listing => listing.ProductId == product.Id))
            .OrderBy(product => product.Id)
            .Select(product => product.Id)
            .Take(count)
            .ToListAsync();
    }

    /// <summary>
    /// Inserts a listing
    /// </summary>
    /// <param name="listing">Listing</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    public virtual async Task InsertListingAsync(WalmartListing listing)
    {
        await _listingRepository.InsertAsync(listing);
    }

    /// <summary>
    /// Updates a listing and stamps its update date
    /// </summary>
    /// <param name="listing">Listing</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    public virtual async Task UpdateListingAsync(WalmartListing listing)
    {
        listing.UpdatedOnUtc = DateTime.UtcNow;
        await _listingRepository.UpdateAsync(listing);
    }

    /// <summary>
    /// Deletes a listing
    /// </summary>
    /// <param name="listing">Listing</param>
    /// <returns>A task that represents the asynchronous operation</returns>
    public virtual async Task DeleteListingAsync(WalmartListing listing)
    {
        await _listingRepository.DeleteAsync(listing);
    }

    #endregion
}
