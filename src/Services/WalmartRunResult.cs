using System.Collections.Generic;

namespace MelveVo.Plugin.Marketplace.Walmart.Services;

/// <summary>
/// Result of a full sync run
/// </summary>
public class WalmartRunResult
{
    /// <summary>
    /// Whether another run was already in progress and this one was skipped
    /// </summary>
    public bool IsBusy { get; set; }

    /// <summary>
    /// Listings that were picked up and attempted
    /// </summary>
    public int Processed { get; set; }

    /// <summary>
    /// Listings saved as offers on Walmart
    /// </summary>
    public int Succeeded { get; set; }

    /// <summary>
    /// Listings that failed to be saved
    /// </summary>
    public int Failed { get; set; }

    /// <summary>
    /// Listings left for the next run
    /// </summary>
    public int Skipped { get; set; }

    /// <summary>
    /// Errors that can't be attributed to a specific listing (settings, token refresh)
    /// </summary>
    public IList<string> Errors { get; } = new List<string>();
}
