using BuildingBlocks.CommonLinq.Abstractions;
using System.Linq.Expressions;
using System.Reflection;

namespace BuildingBlocks.CommonLinq.Core.Services.CommonLinqInitObjectExpressions;

/// <summary>
/// Base of the handlers that construct a CLR object and assign its members:
/// <c>new T { Name = expr }</c>.
/// </summary> 
public abstract class AbstractCommonLinqInitObjectExpressionBuilderService : AbstractCommonLinqExpressionBuilderService<IHasCommonLinqInitObjectExpression>, ICommonLinqInitObjectExpressionBuilderService
{
    /// <summary>
    /// Resolves a property (or, failing that, field) setter named
    /// <paramref name="memberName"/> on <paramref name="type"/> and emits a
    /// <see cref="MemberBinding"/> that sets it from
    /// <paramref name="value"/> (coerced to the member's type) — the
    /// <c>new T { memberName = value }</c> shape.
    /// A property passes if it is instance, public and has a public setter;
    /// a field passes if it is instance, public and not read-only.
    /// </summary>
    protected static MemberBinding BindMember(Type type, string memberName, Expression value)
    {
        MemberInfo member;

        // Properties are checked before fields. A property without a public setter, whether
        // read-only or with a private setter, falls through to the field lookup.
        var prop = type.GetProperty(memberName, BindingFlags.Public | BindingFlags.Instance);
        if (prop is not null && prop.SetMethod?.IsPublic == true)
        {
            member = prop;
        }
        else if (type.GetField(memberName, BindingFlags.Public | BindingFlags.Instance) is { IsInitOnly: false } field)
        {
            member = field;
        }
        else
        {
            throw new InvalidOperationException($"Type '{type.FullName}' has no settable public property or field named '{memberName}'.");
        }

        var memberValueType = member is PropertyInfo p ? p.PropertyType : ((FieldInfo)member).FieldType;
        // The value is coerced to the member's declared type, because Expression.Bind requires the
        // value type to be assignable to the member type.
        if (!TryConvertArgument(value, memberValueType, out var converted, out _))
        {
            throw new InvalidOperationException($"Member '{memberName}' of '{type.FullName}' can't be assigned from '{value.Type}' (expected '{memberValueType}').");
        }
        return Expression.Bind(member, converted);
    }
}
