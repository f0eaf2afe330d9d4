/*
 * Creates the database schema for the five entity types (WalmartAccount, WalmartListing,
 * WalmartOrder, WalmartOrderItem, WalmartLog) as an installation migration run through
 * nopCommerce's FluentMigrator integration. Up first creates any missing table, then adds the
 * indexes. Every step checks first whether its table or index already exists, so running Up again
 * skips what is there instead of failing. Down drops each of the five tables that is found.
 */
using FluentMigrator;
using Nop.Data;
using Nop.Data.Extensions;
using Nop.Data.Migrations;
using MelveVo.Plugin.Marketplace.Walmart.Domain;

namespace MelveVo.Plugin.Marketplace.Walmart.Data;

/// <summary>
/// Base schema: the tables of the plug-in's entities and their ZENDATRA_WalmartMarketplace_* indexes.
/// </summary>
[NopMigration("2026/10/12 12:00:00:0000000", "MelveVo.WalmartMarketplace base schema", MigrationProcessType.Installation)]
public class SchemaMigration : Migration
{
    /// <summary>
    /// Account table.
    /// </summary>
    public const string AccountTableName = "ZENDATRA_WalmartMarketplace_Account";
    /// <summary>
    /// Listing (product feed) table.
    /// </summary>
    public const string ListingTableName = "ZENDATRA_WalmartMarketplace_Listing";
    /// <summary>
    /// Marketplace order table.
    /// </summary>
    public const string OrderTableName = "ZENDATRA_WalmartMarketplace_Order";
    /// <summary>
    /// Marketplace order item table.
    /// </summary>
    public const string OrderItemTableName = "ZENDATRA_WalmartMarketplace_OrderItem";
    /// <summary>
    /// Log table.
    /// </summary>
    public const string LogTableName = "ZENDATRA_WalmartMarketplace_Log";

    #region Indexes

    /// <summary>
    /// Listing (accountId|sku) index.
    /// </summary>
    private const string ACCOUNT_ID_SKU_INDEX_NAME = "IX_ZENDATRA_WalmartMarketplace_Listing_AccountId_Sku";
    /// <summary>
    /// Listing (accountId|statusId) index.
    /// </summary>
    private const string ACCOUNT_ID_STATUS_ID_INDEX_NAME = "IX_ZENDATRA_WalmartMarketplace_Listing_AccountId_StatusId";
    /// <summary>
    /// Listing (productId) index.
    /// </summary>
    private const string PRODUCT_ID_INDEX_NAME = "IX_ZENDATRA_WalmartMarketplace_Listing_ProductId";
    /// <summary>
    /// Listing (feedId) index.
    /// </summary>
    private const string FEED_ID_INDEX_NAME = "IX_ZENDATRA_WalmartMarketplace_Listing_FeedId";
    /// <summary>
    /// Order (purchaseOrderId) unique index.
    /// </summary>
    private const string PURCHASE_ORDER_ID_UNIQUE_INDEX_NAME = "IX_ZENDATRA_WalmartMarketplace_Order_PurchaseOrderId";
    /// <summary>
    /// Order (orderId) index.
    /// </summary>
    private const string ORDER_ID_INDEX_NAME = "IX_ZENDATRA_WalmartMarketplace_Order_OrderId";
    /// <summary>
    /// Order (accountId|trackingStatusId) index.
    /// </summary>
    private const string ACCOUNT_ID_TRACKING_STATUS_ID_INDEX_NAME = "IX_ZENDATRA_WalmartMarketplace_Order_AccountId_TrackingStatusId";

    /// <summary>
    /// OrderItem (walmartOrderId) index.
    /// </summary>
    private const string WALMART_ORDER_ID_INDEX_NAME = "IX_ZENDATRA_WalmartMarketplace_OrderItem_WalmartOrderId";
    /// <summary>
    /// OrderItem (orderItemId) index.
    /// </summary>
    private const string ORDER_ITEM_ID_INDEX_NAME = "IX_ZENDATRA_WalmartMarketplace_OrderItem_OrderItemId";

    /// <summary>
    /// Log (createdOnUtc) index.
    /// </summary>
    private const string CREATED_ON_UTC_INDEX_NAME = "IX_ZENDATRA_WalmartMarketplace_Log_CreatedOnUtc";
    /// <summary>
    /// Log (orderId) index.
    /// </summary>
    private const string LOG_ORDER_ID_INDEX_NAME = "IX_ZENDATRA_WalmartMarketplace_Log_OrderId";
    /// <summary>
    /// Log (productId) index.
    /// </summary>
    private const string LOG_PRODUCT_ID_INDEX_NAME = "IX_ZENDATRA_WalmartMarketplace_Log_ProductId";

    #endregion

    /// <summary>
    /// Adds an index unless one of that name already exists on the table. The columns are keyed
    /// ascending, in the order passed, so (AccountId, StatusId) also serves lookups on AccountId
    /// alone but not on StatusId alone. A unique index is also marked non-clustered, and a plain
    /// index is marked non-clustered only.
    /// </summary>
    void CreateIndex(string tableName, string indexName, bool unique, params string[] columnNames)
    {
        // This check is what lets Up run over an existing schema: an index found by name is left
        // as it is, even if its columns or options differ from those requested here.
        if (Schema.Table(tableName).Index(indexName).Exists())
            return;

        var createIndex = Create.Index(indexName).OnTable(tableName);
        // Each call adds one key column to the same index expression, so params order is key
        // order: the fourth argument becomes the leading column.
        foreach (var columnName in columnNames)
            createIndex.OnColumn(columnName).Ascending();

        if (unique)
            createIndex.WithOptions().Unique().WithOptions().NonClustered();
        else
            createIndex.WithOptions().NonClustered();
    }

    /// <summary>
    /// Tables are created before any index, because every CreateIndex call and the log index below
    /// need their table to exist.
    /// </summary>
    public override void Up()
    {
        // A table counts as present when its Id column is found under the entity's type name; only
        // then is its creation skipped, so a table that lacks Id would be created again.
        if (!Schema.Table(nameof(WalmartAccount)).Column(nameof(WalmartAccount.Id)).Exists())
            Create.TableFor<WalmartAccount>();
        if (!Schema.Table(nameof(WalmartListing)).Column(nameof(WalmartListing.Id)).Exists())
            Create.TableFor<WalmartListing>();
        if (!Schema.Table(nameof(WalmartOrder)).Column(nameof(WalmartOrder.Id)).Exists())
            Create.TableFor<WalmartOrder>();
        if (!Schema.Table(nameof(WalmartOrderItem)).Column(nameof(WalmartOrderItem.Id)).Exists())
            Create.TableFor<WalmartOrderItem>();
        if (!Schema.Table(nameof(WalmartLog)).Column(nameof(WalmartLog.Id)).Exists())
            Create.TableFor<WalmartLog>();

        CreateIndex(nameof(WalmartListing), ACCOUNT_ID_STATUS_ID_INDEX_NAME, false, nameof(WalmartListing.AccountId), nameof(WalmartListing.StatusId));
        CreateIndex(nameof(WalmartListing), ACCOUNT_ID_SKU_INDEX_NAME, false, nameof(WalmartListing.AccountId), nameof(WalmartListing.Sku));
        CreateIndex(nameof(WalmartListing), PRODUCT_ID_INDEX_NAME, false, nameof(WalmartListing.ProductId));
        CreateIndex(nameof(WalmartListing), FEED_ID_INDEX_NAME, false, nameof(WalmartListing.FeedId));

        // The only unique index: once it exists, the database rejects a second order row with the
        // same PurchaseOrderId, so code that saves orders must update the row it finds rather than
        // insert a new one.
        CreateIndex(nameof(WalmartOrder), PURCHASE_ORDER_ID_UNIQUE_INDEX_NAME, true, nameof(WalmartOrder.PurchaseOrderId));
        CreateIndex(nameof(WalmartOrder), ORDER_ID_INDEX_NAME, false, nameof(WalmartOrder.OrderId));
        CreateIndex(nameof(WalmartOrder), ACCOUNT_ID_TRACKING_STATUS_ID_INDEX_NAME, false, nameof(WalmartOrder.AccountId), nameof(WalmartOrder.TrackingStatusId));

        CreateIndex(nameof(WalmartOrderItem), WALMART_ORDER_ID_INDEX_NAME, false, nameof(WalmartOrderItem.WalmartOrderId));
        CreateIndex(nameof(WalmartOrderItem), ORDER_ITEM_ID_INDEX_NAME, false, nameof(WalmartOrderItem.OrderItemId));

        //log created on utc index
        if (!Schema.Table(nameof(WalmartLog))
                .Index(CREATED_ON_UTC_INDEX_NAME).Exists())
        {
            // Built inline rather than through CreateIndex, because that helper always keys
            // columns ascending and this index keys CreatedOnUtc descending, newest entries first.
            Create.Index(CREATED_ON_UTC_INDEX_NAME)
                .OnTable(nameof(WalmartLog))
                .OnColumn(nameof(WalmartLog.CreatedOnUtc)).Descending()
                .WithOptions().NonClustered();
        }

        CreateIndex(nameof(WalmartLog), LOG_ORDER_ID_INDEX_NAME, false, nameof(WalmartLog.OrderId));
        CreateIndex(nameof(WalmartLog), LOG_PRODUCT_ID_INDEX_NAME, false, nameof(WalmartLog.ProductId));
    }

    /// <summary>
    /// Deletes each table that exists, in the order of the array, and skips any table that is not
    /// found. Indexes are not dropped one by one here; they go with their tables.
    /// </summary>
    public override void Down()
    {
        var tableNames = new[] { nameof(WalmartAccount), nameof(WalmartListing), nameof(WalmartOrder), nameof(WalmartOrderItem), nameof(WalmartLog) };
        foreach (var tableName in tableNames)
        {
            // The same Id column probe as in Up, written as a string literal, decides whether a
            // table is there to delete.
            if (Schema.Table(tableName).Column("Id").Exists())
                Delete.Table(tableName);
        }
    }
}
