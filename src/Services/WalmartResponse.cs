using System;
using System.Globalization;
using MelveVo.Plugin.Marketplace.Walmart;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MelveVo.Plugin.Marketplace.Walmart.Services
{
    /// <summary>
    /// Marketplace API response
    /// </summary>
    /// <typeparam name="TResult">Data type</typeparam>
    public class WalmartResponse<TResult>
    {
        /// <summary>
        /// Whether the request succeeded
        /// </summary>
        public bool IsSuccess { get; set; }

        /// <summary>
        /// HTTP status code
        /// </summary>
        public int StatusCode { get; set; }

        /// <summary>
        /// HTTP method
        /// </summary>
        public string Method { get; set; }

        /// <summary>
        /// Full request url
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// JSON body sent to the API
        /// </summary>
        public string RequestBody { get; set; }

        /// <summary>
        /// Raw JSON response body
        /// </summary>
        public string Body { get; set; }

        /// <summary>
        /// Deserialized data
        /// </summary>
        public TResult Data { get; set; }

        /// <summary>
        /// Error summary
        /// </summary>
        public string Error { get; set; }

        /// <summary>
        /// Marketplace error code, if any
        /// </summary>
        public string ErrorCode { get; set; }

        /// <summary>
        /// Correlation id returned by the marketplace
        /// </summary>
        public string CorrelationId { get; set; }

        /// <summary>
        /// Remaining request quota reported by the API
        /// </summary>
        public int? RateLimitRemaining { get; set; }

        /// <summary>
        /// Rate limit window reset time (UTC)
        /// </summary>
        public DateTime? RateLimitResetUtc { get; set; }

        /// <summary>
        /// Round trip duration in milliseconds
        /// </summary>
        public int DurationMs { get; set; }

        /// <summary>
        /// Formats request, response and timing details for logging
        /// </summary>
        public string FormatDetails()
        {
            var sb = new System.Text.StringBuilder();

            sb.AppendLine($"{Method} {Url}{(string.IsNullOrEmpty(CorrelationId) ? string.Empty : "  [" + CorrelationId + "]")}");

            if (!string.IsNullOrEmpty(RequestBody))
                sb.AppendLine(FormatJson(RequestBody));

            sb.AppendLine();
            sb.AppendLine($"{(StatusCode > 0 ? $"{StatusCode}  {DurationMs} ms{(RateLimitRemaining.HasValue ? $"  quota {RateLimitRemaining}" : string.Empty)}{(RateLimitResetUtc.HasValue ? $"  reset {RateLimitResetUtc.Value.ToString("HH:mm:ss", CultureInfo.InvariantCulture)}" : string.Empty)}" : "Request failed")}");

            if (!string.IsNullOrEmpty(Body))
                sb.AppendLine(FormatJson(Body));

            if (!string.IsNullOrEmpty(Error))
            {
                sb.AppendLine();
                sb.AppendLine($"Error: {Error}");
            }

            return WalmartLogService.Truncate(sb.ToString().TrimEnd(), WalmartDefaults.MaxLoggedBodyLength);
        }

        /// <summary>
        /// Pretty prints a JSON payload, returns the input as is when it is not valid JSON
        /// </summary>
        private static string FormatJson(string json)
        {
            try
            {
                return JsonConvert.DeserializeObject<JToken>(json, WalmartHttpClient.SerializerSettings)?.ToString(Formatting.Indented) ?? json;
            }
            catch
            {
                return json;
            }
        }
    }
}
