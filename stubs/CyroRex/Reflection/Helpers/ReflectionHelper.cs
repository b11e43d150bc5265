// Stand-in for the maker's CyroRex.Reflection.Helpers.ReflectionHelper.
using System;
using System.Linq.Expressions;

namespace CyroRex.Reflection.Helpers
{
    public static class ReflectionHelper
    {
        /// <summary>
        /// Name of the property an expression such as x => x.Name reads.
        /// </summary>
        public static string GetPropertyName<T, TProperty>(Expression<Func<T, TProperty>> propertyExpression)
        {
            var body = propertyExpression.Body;
            if (body is UnaryExpression unary && unary.NodeType == ExpressionType.Convert)
                body = unary.Operand;

            if (body is MemberExpression member)
                return member.Member.Name;

            throw new ArgumentException("The expression does not read a property.", nameof(propertyExpression));
        }
    }
}
