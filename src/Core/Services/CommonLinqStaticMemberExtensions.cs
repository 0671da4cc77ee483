using System.Linq.Expressions;
using System.Reflection;

namespace BuildingBlocks.CommonLinq.Core.Services;

public static class CommonLinqStaticMemberExtensions
{
    /// <summary>
    /// The expression of T's public static property or field named <paramref name="name"/>, e.g.
    /// "Now" on DateTime or "MaxValue" on int; null when T has no such member.
    /// </summary>
    public static Expression? StaticProperty<T>(this string name) =>
        typeof(T).GetMember(name, MemberTypes.Property | MemberTypes.Field, BindingFlags.Public | BindingFlags.Static).FirstOrDefault() switch
        {
            PropertyInfo property => Expression.Property(null, property),
            FieldInfo field => Expression.Field(null, field),
            _ => null,
        };
}
