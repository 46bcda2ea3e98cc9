// Stand-in for the vendor's Flux.Chromeleon.Fluspeed.Shared.Helpers: the name of a property given as a lambda.
using System;
using System.Linq.Expressions;

namespace Flux.Chromeleon.Fluspeed.Shared
{
    public static class Helpers
    {
        public static string GetPropertyName<T, TP>(Expression<Func<T, TP>> property)
        {
            return ((MemberExpression)property.Body).Member.Name;
        }
    }
}
