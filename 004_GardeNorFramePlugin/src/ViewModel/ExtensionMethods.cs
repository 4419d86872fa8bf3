using System;
using System.Linq.Expressions;

namespace GardeNor.Frame.Plugin.ViewModel
{
    /// <summary>
    /// Reads a property's name from a lambda that selects it, so change notifications and sort
    /// descriptions name properties without string literals.
    /// </summary>
    public static class ExtensionMethods
    {
        public static string GetPropertyName<T>(Expression<Func<T>> propertySelector)
        {
            return MemberName(propertySelector.Body);
        }

        public static string GetPropertyName<TSource>(Expression<Func<TSource, object>> propertySelector)
        {
            return MemberName(propertySelector.Body);
        }

        private static string MemberName(Expression body)
        {
            // A value-type property selected as object arrives wrapped in a conversion.
            var unary = body as UnaryExpression;
            if (unary != null && unary.NodeType == ExpressionType.Convert)
            {
                body = unary.Operand;
            }
            var member = body as MemberExpression;
            if (member == null)
            {
                throw new ArgumentException("The expression does not select a property.");
            }
            return member.Member.Name;
        }
    }
}
