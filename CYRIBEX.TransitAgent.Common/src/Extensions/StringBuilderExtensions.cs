using System.Text;

namespace CYRIBEX.TransitAgent.Common.Extensions;

/// <summary>
/// Хелпер для стандартных действий с StringBuilder
/// </summary>
public static class StringBuilderExtensions
{
    /// <summary>
    /// Дополняет строку, если выполнено условие
    /// </summary>
    /// <param name="builder">Строка</param>
    /// <param name="condition">Условие включения блока</param>
    /// <param name="value">Добавляемая строка</param>
    public static StringBuilder AppendLineIf(this StringBuilder builder, bool condition, string value)
    {
        // The builder is returned whether or not a line was added, so calls can be chained with
        // conditional parts.
        if (condition) builder.AppendLine(value);
        return builder;
    }

    /// <summary>
    /// Добавляет переданную строку с отступом, для построения xml
    /// </summary>
    /// <param name="builder">Строка построитель</param>
    /// <param name="indentation">Отступ</param>
    /// <param name="value">Строка</param>
    public static StringBuilder AppendIndentedLine(
        this StringBuilder builder,
        int indentation,
        string value)
        => builder.AppendLine($"{new string(' ', indentation)}{value}");
}
