// Stand-in for nopCommerce: the data provider's async LINQ over IQueryable<T>.

using System.Linq.Expressions;

namespace System.Linq;

/// <summary>
/// Represents async extensions over IQueryable
/// </summary>
public static class AsyncQueryableExtensions
{
    /// <summary>
    /// Creates a list from the query
    /// </summary>
    /// <typeparam name="TSource">Element type</typeparam>
    /// <param name="source">Source query</param>
    /// <returns>The list of the elements</returns>
    public static Task<List<TSource>> ToListAsync<TSource>(this IQueryable<TSource> source)
    {
        return Task.FromResult(source.ToList());
    }

    /// <summary>
    /// Returns the first element of the query, or a default value when it has none
    /// </summary>
    /// <typeparam name="TSource">Element type</typeparam>
    /// <param name="source">Source query</param>
    /// <returns>The first element or default</returns>
    public static Task<TSource> FirstOrDefaultAsync<TSource>(this IQueryable<TSource> source)
    {
        return Task.FromResult(source.FirstOrDefault());
    }

    /// <summary>
    /// Returns the first element of the query that satisfies the condition, or a default value when none does
    /// </summary>
    /// <typeparam name="TSource">Element type</typeparam>
    /// <param name="source">Source query</param>
    /// <param name="predicate">A function to test each element for a condition</param>
    /// <returns>The first matching element or default</returns>
    public static Task<TSource> FirstOrDefaultAsync<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, bool>> predicate)
    {
        return Task.FromResult(source.FirstOrDefault(predicate));
    }

    /// <summary>
    /// Determines whether any element of the query satisfies the condition
    /// </summary>
    /// <typeparam name="TSource">Element type</typeparam>
    /// <param name="source">Source query</param>
    /// <param name="predicate">A function to test each element for a condition</param>
    /// <returns>True when any element matches</returns>
    public static Task<bool> AnyAsync<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, bool>> predicate)
    {
        return Task.FromResult(source.Any(predicate));
    }

    /// <summary>
    /// Returns the number of elements in the query that satisfy the condition
    /// </summary>
    /// <typeparam name="TSource">Element type</typeparam>
    /// <param name="source">Source query</param>
    /// <param name="predicate">A function to test each element for a condition</param>
    /// <returns>The number of matching elements</returns>
    public static Task<int> CountAsync<TSource>(this IQueryable<TSource> source, Expression<Func<TSource, bool>> predicate)
    {
        return Task.FromResult(source.Count(predicate));
    }
}
