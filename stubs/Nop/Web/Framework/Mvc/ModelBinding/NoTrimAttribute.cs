// Stand-in for nopCommerce: Nop.Web.Framework.Mvc.ModelBinding.NoTrimAttribute.

namespace Nop.Web.Framework.Mvc.ModelBinding;

/// <summary>
/// Represents model attribute that marks a string property to be bound without trimming
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public sealed class NoTrimAttribute : Attribute;
