namespace CYRIBEX.TransitAgent.Common.Extensions;

/// <summary>
/// Хелпер для стандартных действий с Linq
/// </summary>
public static class LinqExtensions
{
    /// <summary>
    /// Укороченная версия Select, игнорирующая ошибки
    /// </summary>
    /// <param name="values">Последовательность значений</param>
    /// <param name="selector">Функция выбора</param>
    /// <typeparam name="TInput">Тип входного значения функции выбора</typeparam>
    /// <typeparam name="TOutput">Тип выходного значения функции выбора</typeparam>
    public static IEnumerable<TOutput> SelectIgnoringExceptions<TInput, TOutput>(
        this IEnumerable<TInput> values,
        Func<TInput, TOutput> selector)
    {
        // Items are pulled lazily, so a selector that throws is only run, and skipped, when the
        // caller enumerates; an exception from the source enumerator itself is not caught.
        foreach (var value in values)
        {
            // Set before the try so the value is assigned on every path; the default never reaches
            // the caller, because a failed item continues past the yield.
            var output = default(TOutput);
            try
            {
                output = selector(value);
            }
            catch
            {
                // The item is dropped, so the result can be shorter than the input and positions
                // no longer line up with the source.
                continue;
            }

            yield return output;
        }
    }

    /// <summary>
    /// Исключает null-значения из последовательности
    /// </summary>
    /// <param name="source">Последовательность значений</param>
    /// <typeparam name="T">Тип значений в последовательности</typeparam>
    public static IEnumerable<T> ExcludeNulls<T>(this IEnumerable<T?> source) where T : struct
        => source.Where(x => x != null).ToArray()!.Cast<T>();
}
