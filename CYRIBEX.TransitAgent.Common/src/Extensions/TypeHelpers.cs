using System.Reflection;

namespace CYRIBEX.TransitAgent.Common.Extensions;

/// <summary>
/// Хелпер для стандартных действий с Type
/// </summary>
public static class TypeHelpers
{
    /// <summary>
    /// Попытка получения генеричного аргумента
    /// </summary>
    /// <param name="type">Тип</param>
    /// <param name="interface">Интерфейс</param>
    /// <param name="typeParameters">Параметр генерика</param>
    /// <returns>Является ли переданный тип интерфейсом, а также записывает параметры генерика</returns>
    public static bool TryGetInterfaceGenericParameters(
        this Type type,
        Type @interface,
        out Type[]? typeParameters)
    {
        typeParameters = null;
        // The type itself is checked first, because FindInterfaces does not list an interface type
        // as implementing itself.
        if (type.IsGenericType && type.GetGenericTypeDefinition() == @interface)
        {
            typeParameters = type.GetGenericArguments();
            return true;
        }

        // If the type implements several constructions of the same generic interface, only the
        // first one found is used, and that order is not defined.
        var iface = type.FindInterfaces(
                (ty, obj) => ty.IsGenericType && ty.GetGenericTypeDefinition() == @interface,
                null)
            .FirstOrDefault();

        if (iface == null) return false;

        typeParameters = iface.GetGenericArguments();
        return true;
    }
}
