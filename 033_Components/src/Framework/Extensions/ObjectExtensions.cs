using System;
using System.Linq.Expressions;

namespace Components.Framework.Extensions
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// The name of the property the expression reads, for comparing with PropertyChanged.
        /// </summary>
        public static string PropertyName<T, TProperty>(this T source, Expression<Func<T, TProperty>> property)
        {
            var body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
            return ((MemberExpression)body).Member.Name;
        }

        public static string GetValueOrDefaultWhenEmptyOrNull(this string value, string defaultValue)
        {
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }
    }
}
