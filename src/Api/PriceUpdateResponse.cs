using Newtonsoft.Json.Linq;

namespace MelveVo.Plugin.Marketplace.Walmart.Api;

/// <summary>
/// Walmart price update response
/// </summary>
public class PriceUpdateResponse
{
    #region Properties

    /// <summary>
    /// Gets or sets the errors reported for the update
    /// </summary>
    public List<ApiError> Errors { get; set; } = new();

    #endregion

    #region Methods

    /// <summary>
    /// Parses a price update response body; Walmart reports errors either as an "errors" array
    /// or as an "errors" object holding one "error" or an array of them
    /// </summary>
    /// <param name="token">Response body</param>
    /// <returns>Parsed response</returns>
    public static PriceUpdateResponse Parse(JToken token)
    {
        var response = new PriceUpdateResponse();

        var errors = token is JObject body ? body["errors"] : null;
        if (errors is JObject errorsObject)
            errors = errorsObject["error"];

        if (errors is JArray errorArray)
            response.Errors.AddRange(errorArray.OfType<JObject>().Select(error => error.ToObject<ApiError>()));
        else if (errors is JObject error)
            response.Errors.Add(error.ToObject<ApiError>());

        return response;
    }

    #endregion
}
