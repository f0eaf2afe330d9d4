/*
 * Holds one error entry from a Walmart API response, which Newtonsoft.Json fills by matching the
 * lowercase JSON keys to these string properties.
 */
using Newtonsoft.Json;

namespace MelveVo.Plugin.Marketplace.Walmart.Api;

/// <summary>
/// Walmart error
/// </summary>
public class ApiError
{
    #region Properties

    [JsonProperty(PropertyName = "code")]
    public string Code { get; set; }

    [JsonProperty(PropertyName = "field")]
    public string Field { get; set; }

    [JsonProperty(PropertyName = "description")]
    public string Description { get; set; }

    [JsonProperty(PropertyName = "info")]
    public string Info { get; set; }

    /// <summary>
    /// Severity and category are kept as plain strings, so any value the API sends is read as text
    /// without a fixed set of values.
    /// </summary>
    [JsonProperty(PropertyName = "severity")]
    public string Severity { get; set; }

    [JsonProperty(PropertyName = "category")]
    public string Category { get; set; }

    #endregion
}
