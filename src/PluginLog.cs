/*
 * Holds the plugin's fixed release number, folder name, system names and release date; each string
 * property runs StringDecoder.Decode on every read.
 */
using System;

namespace MelveVo.Plugin.Marketplace.Walmart;

public static class PluginLog {
    public const int ReleaseVersion = 100;
    /// <summary>
    /// The result is never cached, so repeated reads decode again.
    /// </summary>
    public static string SystemName => StringDecoder.Decode("7e*a:J9l0319'8a(J=0<4`K$19\"8j[(7$29l", 62097);
    public static string SystemName2 => StringDecoder.Decode("d`<d_J9l0319'8a(J=0<4#485-g(<e6L", 62468);
    public static string SystemName3 => StringDecoder.Decode("d`<d_J9l0319'8a(J=0<55'2*-d$<e6J", 60805);
    public static string SystemName2All => StringDecoder.Decode("d`<d_J9l0319'8a(J=0<45*4l.334d`*/M33'`g$=g-/'-g-j1:!J?=!1?-", 61833);
    /// <summary>Plugin folder name</summary>
    public static string Folder => StringDecoder.Decode("d`<d_J9l0319'8a(K", 62235);
    /// <summary>
    /// Each read builds a new DateTime with Kind Unspecified.
    /// </summary>
    public static DateTime NopCommerceReleaseDate => new(2025, 10, 20);
}
