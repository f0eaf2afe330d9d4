using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using MelveVo.Plugin.Marketplace.Walmart.Api;
using MelveVo.Plugin.Marketplace.Walmart.Domain;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Nop.Services.Configuration;

namespace MelveVo.Plugin.Marketplace.Walmart.Services;

/// <summary>
/// Typed HTTP client of the Walmart Marketplace API: gets and keeps the OAuth access token of each account,
/// sends the Walmart headers, retries throttled and failed calls and reports every call as a <see cref="WalmartResponse{TResult}"/>
/// </summary>
public class WalmartHttpClient
{
    #region Fields

    /// <summary>
    /// Gets the JSON settings of request and response bodies
    /// </summary>
    public static JsonSerializerSettings SerializerSettings { get; } = new()
    {
        NullValueHandling = NullValueHandling.Ignore,
        DateParseHandling = DateParseHandling.None,
        FloatParseHandling = FloatParseHandling.Decimal,
        Culture = CultureInfo.InvariantCulture
    };

    /// <summary>
    /// Access tokens with the time they are renewed, by account, base address and credentials
    /// </summary>
    protected static readonly ConcurrentDictionary<string, (string Token, DateTime RenewOnUtc)> _tokens = new();

    protected readonly HttpClient _httpClient;
    protected readonly ISettingService _settingService;

    #endregion

    #region Ctor

    public WalmartHttpClient(HttpClient httpClient, ISettingService settingService)
    {
        httpClient.Timeout = TimeSpan.FromSeconds(WalmartDefaults.RequestTimeoutSeconds);
        httpClient.DefaultRequestHeaders.UserAgent.ParseAdd(WalmartDefaults.UserAgent);
        httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

        _httpClient = httpClient;
        _settingService = settingService;
    }

    #endregion

    #region Utilities

    /// <summary>
    /// Gets the base address of the API: the configured one, otherwise the Walmart host of the account
    /// </summary>
    /// <param name="account">Walmart account</param>
    /// <returns>A task that contains the base address without a trailing slash</returns>
    protected virtual async Task<string> GetBaseUrlAsync(WalmartAccount account)
    {
        var settings = await _settingService.LoadSettingAsync<WalmartMarketplaceSettings>();
        if (!string.IsNullOrWhiteSpace(settings.ApiBaseUrl))
            return settings.ApiBaseUrl.Trim().TrimEnd('/');

        return "https://" + (account.UseSandbox ? WalmartDefaults.SandboxHost : WalmartDefaults.ProductionHost);
    }

    /// <summary>
    /// Formats a date as an ISO 8601 UTC query value
    /// </summary>
    /// <param name="value">UTC date</param>
    /// <returns>Escaped query value</returns>
    protected virtual string FormatDate(DateTime value)
    {
        return Uri.EscapeDataString(DateTime.SpecifyKind(value, DateTimeKind.Utc).ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Copies the call details of a response into a response of another data type
    /// </summary>
    /// <param name="source">Response</param>
    /// <param name="data">Data of the new response</param>
    /// <returns>Response</returns>
    protected virtual WalmartResponse<TResult> CopyResponse<TSource, TResult>(WalmartResponse<TSource> source, TResult data = default)
    {
        return new WalmartResponse<TResult>
        {
            IsSuccess = source.IsSuccess,
            StatusCode = source.StatusCode,
            Method = source.Method,
            Url = source.Url,
            RequestBody = source.RequestBody,
            Body = source.Body,
            Data = data,
            Error = source.Error,
            ErrorCode = source.ErrorCode,
            CorrelationId = source.CorrelationId,
            RateLimitRemaining = source.RateLimitRemaining,
            RateLimitResetUtc = source.RateLimitResetUtc,
            DurationMs = source.DurationMs
        };
    }

    /// <summary>
    /// Reads the error and its code from a Walmart error body ({"errors":[{"code","description",...}]})
    /// </summary>
    /// <param name="body">Response body</param>
    /// <returns>Error text and code; null when the body holds no error</returns>
    protected virtual (string Error, string ErrorCode) ParseError(string body)
    {
        try
        {
            var errors = JsonConvert.DeserializeObject<JObject>(body ?? string.Empty, SerializerSettings)?["errors"]?.ToObject<List<ApiError>>();
            var first = errors?.FirstOrDefault();
            if (first == null)
                return default;

            var descriptions = string.Join("; ", errors.Select(error => error.Description ?? error.Info ?? error.Code).Where(text => !string.IsNullOrWhiteSpace(text)));

            return (string.IsNullOrEmpty(descriptions) ? null : descriptions, first.Code);
        }
        catch (JsonException)
        {
            return default;
        }
    }

    /// <summary>
    /// Gets the wait before the next attempt of a throttled or failed call
    /// </summary>
    /// <param name="attempt">Number of the attempt just made (1 for the first)</param>
    /// <param name="response">Response of that attempt</param>
    /// <param name="result">Call details read from that response</param>
    /// <returns>Wait; null when the call is not retried because Walmart asks for a longer wait than allowed</returns>
    protected virtual TimeSpan? GetRetryDelay<TResult>(int attempt, HttpResponseMessage response, WalmartResponse<TResult> result)
    {
        var retryAfter = response.Headers.RetryAfter;
        var delay = retryAfter?.Delta
            ?? (retryAfter?.Date is DateTimeOffset date ? date - DateTimeOffset.UtcNow : (TimeSpan?)null)
            ?? (result.RateLimitRemaining == 0 && result.RateLimitResetUtc.HasValue ? result.RateLimitResetUtc.Value - DateTime.UtcNow : (TimeSpan?)null);

        if (delay.HasValue)
            return delay.Value > WalmartDefaults.MaxRetryDelay ? null : delay.Value < TimeSpan.Zero ? TimeSpan.Zero : delay.Value;

        var backOff = TimeSpan.FromSeconds(Math.Pow(2, attempt - 1));

        return backOff > WalmartDefaults.MaxRetryDelay ? WalmartDefaults.MaxRetryDelay : backOff;
    }

    /// <summary>
    /// Sends a call, retrying 429 and 5xx answers, and reads its answer
    /// </summary>
    /// <param name="method">HTTP method</param>
    /// <param name="url">Full request URL</param>
    /// <param name="requestBody">Request body as logged</param>
    /// <param name="prepareRequest">Adds the headers and the content to each attempt's request</param>
    /// <returns>A task that contains the response</returns>
    protected virtual async Task<WalmartResponse<TResult>> ExecuteAsync<TResult>(HttpMethod method, string url, string requestBody,
        Action<HttpRequestMessage> prepareRequest)
    {
        var result = new WalmartResponse<TResult> { Method = method.Method, Url = url, RequestBody = requestBody };
        var stopwatch = Stopwatch.StartNew();

        try
        {
            for (var attempt = 1; ; attempt++)
            {
                using var request = new HttpRequestMessage(method, url);
                prepareRequest(request);

                using var response = await _httpClient.SendAsync(request);

                result.StatusCode = (int)response.StatusCode;
                result.Body = await response.Content.ReadAsStringAsync();
                result.CorrelationId = response.Headers.TryGetValues(WalmartDefaults.CorrelationIdHeader, out var correlationIds)
                    ? correlationIds.FirstOrDefault()
                    : request.Headers.GetValues(WalmartDefaults.CorrelationIdHeader).FirstOrDefault();
                result.RateLimitRemaining = response.Headers.TryGetValues(WalmartDefaults.RateLimitRemainingHeader, out var remaining)
                    && int.TryParse(remaining.FirstOrDefault(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var remainingValue)
                        ? remainingValue
                        : null;
                result.RateLimitResetUtc = response.Headers.TryGetValues(WalmartDefaults.RateLimitResetHeader, out var reset)
                    ? ApiConverter.ParseDate(reset.FirstOrDefault())
                    : null;

                var retryable = response.StatusCode == HttpStatusCode.TooManyRequests || result.StatusCode >= 500;
                var delay = retryable && attempt < WalmartDefaults.MaxAttemptsPerRequest ? GetRetryDelay(attempt, response, result) : null;
                if (delay.HasValue)
                {
                    await Task.Delay(delay.Value);
                    continue;
                }

                if (response.IsSuccessStatusCode)
                {
                    result.Data = string.IsNullOrWhiteSpace(result.Body) ? default : JsonConvert.DeserializeObject<TResult>(result.Body, SerializerSettings);
                    result.IsSuccess = true;
                }
                else
                {
                    (result.Error, result.ErrorCode) = ParseError(result.Body);
                    result.Error ??= $"HTTP {result.StatusCode} {response.ReasonPhrase}".TrimEnd();
                }

                break;
            }
        }
        catch (JsonException exception)
        {
            result.Error = $"Invalid response: {exception.Message}";
        }
        catch (Exception exception) when (exception is HttpRequestException || exception is TaskCanceledException)
        {
            result.StatusCode = 0;
            result.Error = exception.Message;
        }

        result.DurationMs = (int)stopwatch.ElapsedMilliseconds;

        return result;
    }

    /// <summary>
    /// Adds the Walmart headers sent with every call
    /// </summary>
    /// <param name="request">Request</param>
    /// <param name="account">Walmart account</param>
    /// <param name="correlationId">Correlation id of the call</param>
    protected virtual void AddWalmartHeaders(HttpRequestMessage request, WalmartAccount account, string correlationId)
    {
        request.Headers.TryAddWithoutValidation(WalmartDefaults.CorrelationIdHeader, correlationId);
        request.Headers.TryAddWithoutValidation(WalmartDefaults.ServiceNameHeader, WalmartDefaults.ServiceName);
        if (!string.IsNullOrWhiteSpace(account.ConsumerChannelType))
            request.Headers.TryAddWithoutValidation(WalmartDefaults.ConsumerChannelTypeHeader, account.ConsumerChannelType.Trim());
        if (account.UseSandbox)
            request.Headers.TryAddWithoutValidation(WalmartDefaults.SandboxHeader, WalmartDefaults.SandboxHeaderValue);
    }

    /// <summary>
    /// Gets the access token of an account: the kept one until it nears expiry, otherwise a new one
    /// </summary>
    /// <param name="account">Walmart account</param>
    /// <param name="baseUrl">Base address of the API</param>
    /// <returns>A task that contains the response with the access token as data</returns>
    protected virtual async Task<WalmartResponse<string>> GetAccessTokenAsync(WalmartAccount account, string baseUrl)
    {
        var key = GetTokenKey(account, baseUrl);
        if (_tokens.TryGetValue(key, out var kept) && kept.RenewOnUtc > DateTime.UtcNow)
            return new WalmartResponse<string> { IsSuccess = true, Data = kept.Token };

        var credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{account.ClientId?.Trim()}:{account.ClientSecret?.Trim()}"));
        var correlationId = Guid.NewGuid().ToString();
        var response = await ExecuteAsync<JObject>(HttpMethod.Post, baseUrl + WalmartDefaults.TokenPath, "grant_type=client_credentials", request =>
        {
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic", credentials);
            AddWalmartHeaders(request, account, correlationId);
            request.Content = new FormUrlEncodedContent(new Dictionary<string, string> { ["grant_type"] = "client_credentials" });
        });

        var token = response.Data?.Value<string>("access_token");
        if (response.IsSuccess && string.IsNullOrEmpty(token))
        {
            response.IsSuccess = false;
            response.Error = "Walmart returned no access token.";
        }

        if (!response.IsSuccess)
            return CopyResponse<JObject, string>(response);

        var expiresIn = response.Data.Value<int?>("expires_in");
        var renewOnUtc = DateTime.UtcNow.AddSeconds(expiresIn ?? 0) - WalmartDefaults.AccessTokenRenewalMargin;
        if (renewOnUtc > DateTime.UtcNow)
            _tokens[key] = (token, renewOnUtc);

        return CopyResponse(response, token);
    }

    /// <summary>
    /// Gets the key under which the access token of an account is kept
    /// </summary>
    /// <param name="account">Walmart account</param>
    /// <param name="baseUrl">Base address of the API</param>
    /// <returns>Key; a change of the address or of the credentials gives another key</returns>
    protected virtual string GetTokenKey(WalmartAccount account, string baseUrl)
    {
        var secretHash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(account.ClientSecret ?? string.Empty)));

        return $"{account.Id}|{account.ClientId}|{baseUrl}|{secretHash}";
    }

    /// <summary>
    /// Sends an authorized call to the Walmart API
    /// </summary>
    /// <param name="account">Walmart account</param>
    /// <param name="method">HTTP method</param>
    /// <param name="pathAndQuery">Path and query of the call</param>
    /// <param name="body">Object sent as JSON; null for none</param>
    /// <param name="asFile">Whether the JSON is sent as the multipart file of a feed</param>
    /// <returns>A task that contains the response</returns>
    protected virtual async Task<WalmartResponse<TResult>> SendAsync<TResult>(WalmartAccount account, HttpMethod method, string pathAndQuery,
        object body = null, bool asFile = false)
    {
        ArgumentNullException.ThrowIfNull(account);

        var baseUrl = await GetBaseUrlAsync(account);
        var tokenResponse = await GetAccessTokenAsync(account, baseUrl);
        if (!tokenResponse.IsSuccess)
            return CopyResponse<string, TResult>(tokenResponse);

        var json = body == null ? null : JsonConvert.SerializeObject(body, SerializerSettings);
        var correlationId = Guid.NewGuid().ToString();

        var response = await ExecuteAsync<TResult>(method, baseUrl + pathAndQuery, json, request =>
        {
            request.Headers.TryAddWithoutValidation(WalmartDefaults.AccessTokenHeader, tokenResponse.Data);
            AddWalmartHeaders(request, account, correlationId);
            if (json == null)
                return;

            var content = new StringContent(json, Encoding.UTF8, "application/json");
            if (!asFile)
            {
                request.Content = content;
                return;
            }

            request.Content = new MultipartFormDataContent { { content, "file", "feed.json" } };
        });

        //a rejected token is not used again
        if (response.StatusCode == (int)HttpStatusCode.Unauthorized)
            _tokens.TryRemove(GetTokenKey(account, baseUrl), out _);

        return response;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Gets the details of the account's access token (validity and granted scopes)
    /// </summary>
    /// <param name="account">Walmart account</param>
    /// <returns>A task that contains the response</returns>
    public virtual async Task<WalmartResponse<TokenDetailResponse>> GetTokenDetailAsync(WalmartAccount account)
    {
        return await SendAsync<TokenDetailResponse>(account, HttpMethod.Get, WalmartDefaults.TokenDetailPath);
    }

    /// <summary>
    /// Gets a page of the seller's items
    /// </summary>
    /// <param name="account">Walmart account</param>
    /// <param name="nextCursor">Cursor of the page; null for the first page</param>
    /// <param name="limit">Number of items per page</param>
    /// <returns>A task that contains the response</returns>
    public virtual async Task<WalmartResponse<ItemListResponse>> GetItemsAsync(WalmartAccount account, string nextCursor, int limit)
    {
        var cursor = string.IsNullOrWhiteSpace(nextCursor) ? WalmartDefaults.FirstItemsCursor : nextCursor.Trim();

        return await SendAsync<ItemListResponse>(account, HttpMethod.Get,
            $"{WalmartDefaults.ItemsPath}?nextCursor={Uri.EscapeDataString(cursor)}&limit={limit.ToString(CultureInfo.InvariantCulture)}");
    }

    /// <summary>
    /// Gets the item of a SKU
    /// </summary>
    /// <param name="account">Walmart account</param>
    /// <param name="sku">Seller SKU</param>
    /// <returns>A task that contains the response (404 for an unknown SKU)</returns>
    public virtual async Task<WalmartResponse<ItemListResponse>> GetItemAsync(WalmartAccount account, string sku)
    {
        return await SendAsync<ItemListResponse>(account, HttpMethod.Get, $"{WalmartDefaults.ItemsPath}/{Uri.EscapeDataString(sku ?? string.Empty)}");
    }

    /// <summary>
    /// Gets the offer and publishing state of the item of a SKU
    /// </summary>
    /// <param name="account">Walmart account</param>
    /// <param name="sku">Seller SKU</param>
    /// <returns>A task that contains the response with the item of the SKU (404 for an unknown SKU)</returns>
    public virtual async Task<WalmartResponse<ItemResponse>> GetItemStatusAsync(WalmartAccount account, string sku)
    {
        var response = await GetItemAsync(account, sku);
        var items = response.Data?.Items;

        return CopyResponse(response, items?.FirstOrDefault(item => string.Equals(item.Sku, sku, StringComparison.InvariantCultureIgnoreCase)) ?? items?.FirstOrDefault());
    }

    /// <summary>
    /// Retires the item of a SKU
    /// </summary>
    /// <param name="account">Walmart account</param>
    /// <param name="sku">Seller SKU</param>
    /// <returns>A task that contains the response</returns>
    public virtual async Task<WalmartResponse<RetireItemResponse>> RetireItemAsync(WalmartAccount account, string sku)
    {
        return await SendAsync<RetireItemResponse>(account, HttpMethod.Delete, $"{WalmartDefaults.ItemsPath}/{Uri.EscapeDataString(sku ?? string.Empty)}");
    }

    /// <summary>
    /// Searches the Walmart catalog for the items of a GTIN
    /// </summary>
    /// <param name="account">Walmart account</param>
    /// <param name="gtin">GTIN</param>
    /// <returns>A task that contains the response</returns>
    public virtual async Task<WalmartResponse<ItemSearchResponse>> SearchCatalogByGtinAsync(WalmartAccount account, string gtin)
    {
        return await SendAsync<ItemSearchResponse>(account, HttpMethod.Get, $"{WalmartDefaults.ItemSearchPath}?gtin={Uri.EscapeDataString(gtin ?? string.Empty)}");
    }

    /// <summary>
    /// Submits an MP_ITEM feed
    /// </summary>
    /// <param name="account">Walmart account</param>
    /// <param name="feed">Item feed</param>
    /// <returns>A task that contains the response with the feed id</returns>
    public virtual async Task<WalmartResponse<FeedSubmissionResponse>> SubmitItemFeedAsync(WalmartAccount account, MpItemFeed feed)
    {
        return await SendAsync<FeedSubmissionResponse>(account, HttpMethod.Post,
            $"{WalmartDefaults.FeedsPath}?feedType={Uri.EscapeDataString(WalmartDefaults.ItemFeedType)}", feed, true);
    }

    /// <summary>
    /// Gets the status of a feed with its per-item results
    /// </summary>
    /// <param name="account">Walmart account</param>
    /// <param name="feedId">Feed id</param>
    /// <returns>A task that contains the response (404 for an unknown feed)</returns>
    public virtual async Task<WalmartResponse<FeedItemStatusResponse>> GetFeedStatusAsync(WalmartAccount account, string feedId)
    {
        return await SendAsync<FeedItemStatusResponse>(account, HttpMethod.Get,
            $"{WalmartDefaults.FeedsPath}/{Uri.EscapeDataString(feedId ?? string.Empty)}?includeDetails=true");
    }

    /// <summary>
    /// Updates the price of a SKU
    /// </summary>
    /// <param name="account">Walmart account</param>
    /// <param name="request">Price update</param>
    /// <returns>A task that contains the response with the raw answer (read by PriceUpdateResponse.Parse)</returns>
    public virtual async Task<WalmartResponse<JToken>> UpdatePriceAsync(WalmartAccount account, PriceUpdateRequest request)
    {
        return await SendAsync<JToken>(account, HttpMethod.Put, WalmartDefaults.PricePath, request);
    }

    /// <summary>
    /// Updates the inventory of a SKU
    /// </summary>
    /// <param name="account">Walmart account</param>
    /// <param name="request">Inventory update</param>
    /// <returns>A task that contains the response</returns>
    public virtual async Task<WalmartResponse<InventoryResponse>> UpdateInventoryAsync(WalmartAccount account, InventoryRequest request)
    {
        return await SendAsync<InventoryResponse>(account, HttpMethod.Put,
            $"{WalmartDefaults.InventoryPath}?sku={Uri.EscapeDataString(request.Sku ?? string.Empty)}", request);
    }

    /// <summary>
    /// Gets a page of the released orders created since a date
    /// </summary>
    /// <param name="account">Walmart account</param>
    /// <param name="createdStartDate">Earliest creation date (UTC)</param>
    /// <param name="nextCursor">Query string of the next page returned by the previous page; null for the first page</param>
    /// <returns>A task that contains the response</returns>
    public virtual async Task<WalmartResponse<OrderListResponse>> GetReleasedOrdersAsync(WalmartAccount account, DateTime createdStartDate, string nextCursor)
    {
        var query = !string.IsNullOrWhiteSpace(nextCursor)
            ? nextCursor.Trim()
            : $"?createdStartDate={FormatDate(createdStartDate)}&limit={WalmartDefaults.OrdersPageSize.ToString(CultureInfo.InvariantCulture)}";

        return await SendAsync<OrderListResponse>(account, HttpMethod.Get, WalmartDefaults.ReleasedOrdersPath + query);
    }

    /// <summary>
    /// Gets a page of the orders modified since a date
    /// </summary>
    /// <param name="account">Walmart account</param>
    /// <param name="lastModifiedStartDate">Earliest modification date (UTC)</param>
    /// <param name="createdStartDate">Earliest creation date (UTC)</param>
    /// <param name="nextCursor">Query string of the next page returned by the previous page; null for the first page</param>
    /// <returns>A task that contains the response</returns>
    public virtual async Task<WalmartResponse<OrderListResponse>> GetOrdersAsync(WalmartAccount account, DateTime lastModifiedStartDate, DateTime createdStartDate, string nextCursor)
    {
        var query = !string.IsNullOrWhiteSpace(nextCursor)
            ? nextCursor.Trim()
            : $"?createdStartDate={FormatDate(createdStartDate)}&lastModifiedStartDate={FormatDate(lastModifiedStartDate)}&limit={WalmartDefaults.OrdersPageSize.ToString(CultureInfo.InvariantCulture)}";

        return await SendAsync<OrderListResponse>(account, HttpMethod.Get, WalmartDefaults.OrdersPath + query);
    }

    /// <summary>
    /// Acknowledges an order
    /// </summary>
    /// <param name="account">Walmart account</param>
    /// <param name="purchaseOrderId">Purchase order id</param>
    /// <returns>A task that contains the response with the order</returns>
    public virtual async Task<WalmartResponse<OrderResponse>> AcknowledgeOrderAsync(WalmartAccount account, string purchaseOrderId)
    {
        return await SendAsync<OrderResponse>(account, HttpMethod.Post,
            $"{WalmartDefaults.OrdersPath}/{Uri.EscapeDataString(purchaseOrderId ?? string.Empty)}/acknowledge");
    }

    /// <summary>
    /// Cancels order lines
    /// </summary>
    /// <param name="account">Walmart account</param>
    /// <param name="purchaseOrderId">Purchase order id</param>
    /// <param name="request">Cancelled lines</param>
    /// <returns>A task that contains the response with the order</returns>
    public virtual async Task<WalmartResponse<OrderResponse>> CancelOrderLinesAsync(WalmartAccount account, string purchaseOrderId, CancellationRequest request)
    {
        return await SendAsync<OrderResponse>(account, HttpMethod.Post,
            $"{WalmartDefaults.OrdersPath}/{Uri.EscapeDataString(purchaseOrderId ?? string.Empty)}/cancel", request);
    }

    /// <summary>
    /// Ships order lines with their tracking
    /// </summary>
    /// <param name="account">Walmart account</param>
    /// <param name="purchaseOrderId">Purchase order id</param>
    /// <param name="request">Shipped lines</param>
    /// <returns>A task that contains the response with the order</returns>
    public virtual async Task<WalmartResponse<OrderResponse>> ShipOrderLinesAsync(WalmartAccount account, string purchaseOrderId, ShipmentRequest request)
    {
        return await SendAsync<OrderResponse>(account, HttpMethod.Post,
            $"{WalmartDefaults.OrdersPath}/{Uri.EscapeDataString(purchaseOrderId ?? string.Empty)}/shipping", request);
    }

    #endregion
}
