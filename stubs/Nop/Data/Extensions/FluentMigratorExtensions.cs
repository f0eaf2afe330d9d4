// Stand-in for nopCommerce: Nop.Data.Extensions.FluentMigratorExtensions, built on FluentMigrator.

using FluentMigrator.Builders.Create;
using FluentMigrator.Builders.Create.Table;
using Nop.Core;

namespace Nop.Data.Extensions;

/// <summary>
/// FluentMigrator extensions
/// </summary>
public static class FluentMigratorExtensions
{
    #region Utilities

    /// <summary>
    /// Defines the column for a property of a supported type; other types are not mapped
    /// </summary>
    /// <param name="table">Table being created</param>
    /// <param name="name">Column name</param>
    /// <param name="propertyType">Property type</param>
    private static void DefineColumn(ICreateTableWithColumnSyntax table, string name, Type propertyType)
    {
        var underlyingType = Nullable.GetUnderlyingType(propertyType);
        var type = underlyingType ?? propertyType;

        ICreateTableColumnAsTypeSyntax column() => table.WithColumn(name);
        ICreateTableColumnOptionOrWithColumnSyntax definition;

        if (type == typeof(int))
            definition = column().AsInt32();
        else if (type == typeof(long))
            definition = column().AsInt64();
        else if (type == typeof(bool))
            definition = column().AsBoolean();
        else if (type == typeof(decimal))
            definition = column().AsDecimal(18, 4);
        else if (type == typeof(double))
            definition = column().AsDouble();
        else if (type == typeof(DateTime))
            definition = column().AsDateTime2();
        else if (type == typeof(Guid))
            definition = column().AsGuid();
        else if (type == typeof(string))
            definition = column().AsString(int.MaxValue);
        else
            return;

        if (underlyingType != null || type == typeof(string))
            definition.Nullable();
        else
            definition.NotNullable();
    }

    #endregion

    #region Methods

    /// <summary>
    /// Defines the table of an entity: named after the entity type, an identity primary key "Id"
    /// and a column for each public settable property of a primitive type
    /// </summary>
    /// <typeparam name="TEntity">Entity type</typeparam>
    /// <param name="expressionRoot">The root expression for a CREATE operation</param>
    public static void TableFor<TEntity>(this ICreateExpressionRoot expressionRoot) where TEntity : BaseEntity
    {
        var type = typeof(TEntity);
        ICreateTableWithColumnSyntax table = expressionRoot.Table(type.Name);

        table.WithColumn(nameof(BaseEntity.Id)).AsInt32().PrimaryKey().Identity();

        foreach (var property in type.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
        {
            if (property.Name == nameof(BaseEntity.Id) || !property.CanRead || !property.CanWrite
                || property.GetSetMethod() == null || property.GetIndexParameters().Length > 0)
                continue;

            DefineColumn(table, property.Name, property.PropertyType);
        }
    }

    #endregion
}
