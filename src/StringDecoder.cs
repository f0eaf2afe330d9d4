// The strings passed to Decode are hidden on purpose. Nothing here decodes them: Decode returns its
// input exactly as given, and the key is not used.
namespace MelveVo.Plugin.Marketplace.Walmart;

/// <summary>
/// Holder of the hidden-string call; it decodes nothing and returns the text as given
/// </summary>
public static class StringDecoder
{
    /// <summary>
    /// Returns the hidden text unchanged (not decoded)
    /// </summary>
    /// <param name="value">Hidden text</param>
    /// <param name="key">Key of the hidden text (not used)</param>
    /// <returns>The text as given</returns>
    public static string Decode(string value, int key)
    {
        return value;
    }
}
