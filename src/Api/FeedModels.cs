/*
 * Holds the marketplace's replies about a submitted feed: the id returned on submission, then a
 * status reply with item counts, feed-level errors and a per-item breakdown. The same
 * IngestionErrors wrapper carries error lists both for the whole feed and for each item, so one
 * piece of error-reading code can serve both levels.
 */
using Newtonsoft.Json;

namespace MelveVo.Plugin.Marketplace.Walmart.Api;

public class FeedSubmissionResponse
{
    [JsonProperty("feedId")]
    public string FeedId { get; set; }
}

public class FeedItemStatusResponse
{
    [JsonProperty("feedId")]
    public string FeedId { get; set; }

    [JsonProperty("feedStatus")]
    public string FeedStatus { get; set; }

    /// <summary>
    /// The counts are nullable, so a field missing from the reply stays null instead of reading as
    /// zero.
    /// </summary>
    [JsonProperty("itemsReceived")]
    public long? ItemsReceived { get; set; }

    [JsonProperty("itemsSucceeded")]
    public long? ItemsSucceeded { get; set; }

    [JsonProperty("itemsFailed")]
    public long? ItemsFailed { get; set; }

    [JsonProperty("itemsProcessing")]
    public long? ItemsProcessing { get; set; }

    [JsonProperty("ingestionErrors")]
    public IngestionErrors IngestionErrors { get; set; }

    [JsonProperty("itemDetails")]
    public FeedItemDetails ItemDetails { get; set; }
}

public class IngestionErrors
{
    /// <summary>
    /// The JSON nests the list one level down under "ingestionError". Either the wrapper or the
    /// list may be null when no errors are sent.
    /// </summary>
    [JsonProperty("ingestionError")]
    public List<IngestionError> IngestionError { get; set; }
}

public class IngestionError
{
    [JsonProperty("type")]
    public string Type { get; set; }

    [JsonProperty("code")]
    public string Code { get; set; }

    [JsonProperty("description")]
    public string Description { get; set; }
}

public class FeedItemDetails
{
    [JsonProperty("itemIngestionStatus")]
    public List<ItemIngestionStatus> ItemIngestionStatus { get; set; }
}

public class ItemIngestionStatus
{
    [JsonProperty("sku")]
    public string Sku { get; set; }

    [JsonProperty("wpid")]
    public string Wpid { get; set; }

    [JsonProperty("itemid")]
    public string ItemId { get; set; }

    /// <summary>
    /// Nullable, so an absent index can be told apart from 0.
    /// </summary>
    [JsonProperty("index")]
    public int? Index { get; set; }

    /// <summary>
    /// The status is kept as raw text, and no values are checked or mapped here.
    /// </summary>
    [JsonProperty("ingestionStatus")]
    public string IngestionStatus { get; set; }

    [JsonProperty("pendingStatusDescription")]
    public string PendingStatusDescription { get; set; }

    [JsonProperty("ingestionErrors")]
    public IngestionErrors IngestionErrors { get; set; }
}
