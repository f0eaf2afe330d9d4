// Stand-in for nopCommerce: Nop.Web.Framework.Mvc.ModelBinding.NopResourceDisplayNameAttribute.

using System.ComponentModel;

namespace Nop.Web.Framework.Mvc.ModelBinding;

/// <summary>
/// Represents model attribute that specifies the display name by passed key of the locale resource
/// (the stand-in shows the key; nopCommerce resolves it for the working language)
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Class | AttributeTargets.Field)]
public sealed class NopResourceDisplayNameAttribute : DisplayNameAttribute
{
    #region Ctor

    /// <summary>
    /// Create instance of the attribute
    /// </summary>
    /// <param name="resourceKey">Key of the locale resource</param>
    public NopResourceDisplayNameAttribute(string resourceKey) : base(resourceKey)
    {
    }

    #endregion
}
