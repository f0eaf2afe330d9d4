// Stand-in for nopCommerce: Nop.Data.Migrations.NopMigrationAttribute, built on FluentMigrator.

using System.Globalization;
using FluentMigrator;

namespace Nop.Data.Migrations;

/// <summary>
/// Attribute for a migration; its version is taken from the date and time it names
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
public partial class NopMigrationAttribute : MigrationAttribute
{
    #region Ctor

    /// <summary>
    /// Initializes a new instance of the NopMigrationAttribute class
    /// </summary>
    /// <param name="dateTime">The migration date time string (yyyy/MM/dd HH:mm:ss:fffffff) that sets the version</param>
    /// <param name="description">The migration description</param>
    /// <param name="targetMigrationProcess">The target migration process type</param>
    public NopMigrationAttribute(string dateTime, string description, MigrationProcessType targetMigrationProcess = MigrationProcessType.NoMatter)
        : base(GetVersion(dateTime), description)
    {
        TargetMigrationProcess = targetMigrationProcess;
    }

    #endregion

    #region Utilities

    /// <summary>
    /// Gets the migration version from its date and time
    /// </summary>
    /// <param name="dateTime">The migration date time string</param>
    /// <returns>The version (ticks of the date and time)</returns>
    protected static long GetVersion(string dateTime)
    {
        return DateTime.ParseExact(dateTime, "yyyy/MM/dd HH:mm:ss:fffffff", CultureInfo.InvariantCulture).Ticks;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Target migration process type
    /// </summary>
    public MigrationProcessType TargetMigrationProcess { get; set; }

    #endregion
}
