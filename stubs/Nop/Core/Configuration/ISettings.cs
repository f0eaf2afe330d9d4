// Stand-in for nopCommerce: Nop.Core.Configuration.ISettings.

namespace Nop.Core.Configuration;

/// <summary>
/// Setting interface
/// </summary>
public partial interface ISettings
{
}
