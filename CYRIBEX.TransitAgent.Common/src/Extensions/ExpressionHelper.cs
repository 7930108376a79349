/*
 * Builds LINQ expression trees: a member-access chain from a dotted property path, and a
 * left-folded chain of binary expressions from a list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace CYRIBEX.TransitAgent.Common.Extensions;

public static class ExpressionHelper
{
    /// <summary>
    /// For parameter p and the path "Address.City", the result is p.Address.City.
    /// Expression.Property throws if a segment is not a property or field of the type before it.
    /// </summary>
    public static MemberExpression BuildPropertyPath(ParameterExpression parameter, string propertyPath)
    {
        if (string.IsNullOrWhiteSpace(propertyPath))
            return null;

        var pathParts = propertyPath.Split('.');

        var propertyExpression = Expression.Property(parameter, pathParts.First());
        foreach (var propertyPart in pathParts.Skip(1))
        {
            propertyExpression = Expression.Property(propertyExpression, propertyPart);
        }

        return propertyExpression;
    }

    public static Expression Combine(IEnumerable<Expression> expressions, ExpressionType type = ExpressionType.And)
    {
        // An empty sequence makes First throw InvalidOperationException.
        if (expressions.Count() == 1)
        {
            return expressions.First();
        }

        var combinedExpression = expressions.First();
        // The list [a, b, c] becomes ((a And b) And c). The default ExpressionType.And is the
        // non-short-circuit And, so both operands are always evaluated.
        foreach (var expression in expressions.Skip(1))
        {
            combinedExpression = Expression.MakeBinary(type, combinedExpression, expression);
        }

        return combinedExpression;
    }
}
