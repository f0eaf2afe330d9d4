using Newtonsoft.Json;

namespace MelveVo.Plugin.Marketplace.Walmart.Api;

/// <summary>
/// Walmart token detail
/// </summary>
public class TokenDetailResponse
{
    #region Properties

    /// <summary>
    /// Gets or sets the scopes granted to the token and their access level ("full", "view"...)
    /// </summary>
    [JsonProperty(PropertyName = "scopes")]
    public Dictionary<string, string> Scopes { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the token is valid; null when not reported
    /// </summary>
    [JsonProperty(PropertyName = "is_valid")]
    public bool? IsValid { get; set; }

    #endregion
}
