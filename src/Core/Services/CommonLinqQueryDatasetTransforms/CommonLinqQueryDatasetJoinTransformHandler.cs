/*
 * Builds a LINQ join between the current query and a second source that the join definition loads.
 * For the Inner kind it emits a single Queryable.Join call, and for every other kind it emits a
 * GroupJoin followed by a SelectMany over DefaultIfEmpty. Each key lambda is built through the
 * context while that side's parameter is pushed. GetFields decides the columns of a generated row
 * type, and BindFields fills that row from the left and right expressions. BindValue guards reads
 * from a right element that may be missing.
 */
using System.Linq.Expressions;
using System.Reflection;
using BuildingBlocks.CommonLinq.Abstractions;
using BuildingBlocks.CommonLinq.Contracts;

namespace BuildingBlocks.CommonLinq.Core.Services.CommonLinqQueryDatasetTransforms;

public class CommonLinqQueryDatasetJoinTransformHandler : AbstractCommonLinqQueryDatasetTransformHandler
{
    public override CommonLinqQueryDatasetTransformDefinition.ValueOneofCase HandledCase => CommonLinqQueryDatasetTransformDefinition.ValueOneofCase.Join;

    public override async Task<CommonLinqQueryDatasetResult> BuildExpressionAsync(
        CommonLinqQueryDatasetTransformDefinition transformDefinition,
        CommonLinqQueryDatasetOptions commonLinqQueryDatasetOptions,
        ICommonLinqExpressionBuilderContext context,
        CommonLinqQueryDatasetResult currentExpression,
        CancellationToken cancellationToken)
    {
        var elementType = GetElementType(currentExpression);
        var join = transformDefinition.Join;

        var currentBody = currentExpression.ExpressionCurrentBody;

        // The joined source is resolved with the same options and context as the current query.
        // Its body becomes the inner sequence, and its element type becomes TInner.
        var joined = await join.Source.GetSourceExpressionAsync(commonLinqQueryDatasetOptions, context, ct: cancellationToken).ConfigureAwait(false);
        var joinedExpression = joined.ExpressionCurrentBody;

        // The same ParameterExpression instance is used in the left key lambda and in the Inner
        // selector or the pair selector. Lambdas bind parameters by instance, not by name.
        var leftParameter = Expression.Parameter(elementType, "l");
        // The left parameter stays pushed while the left key is built, and the right parameter is
        // pushed over it while the right key is built, so a bare field name in each key resolves
        // against its own side.
        using var leftParameterScope = context.PushParameter(leftParameter);

        var leftKeyExpression = await join.Left.BuildExpressionAsync(context, cancellationToken).ConfigureAwait(false);
        // The body type of this key becomes TKey for Join and GroupJoin. The right key must
        // produce the same type, or building the method call throws.
        var leftKey = Expression.Lambda(leftKeyExpression, leftParameter);

        var rightParameter = Expression.Parameter(joined.ElementType, "r");

        Expression rightKeyExpression;
        using (context.PushParameter(rightParameter))
            rightKeyExpression = await join.Right.BuildExpressionAsync(context, cancellationToken).ConfigureAwait(false);
        var rightKey = Expression.Lambda(rightKeyExpression, rightParameter);

        // The field list is computed once and shared by both paths, so the row type has the same
        // shape whatever the join kind.
        var fields = GetFields(elementType, joined.ElementType, join);

        // BindFields looks up each field name on this generated type to bind it.
        var rowType = await context.GenerateTypeAsync(
            "join",
            fields.Select(f => (f.Name, f.Type)),
            cancellationToken).ConfigureAwait(false);

        if (join.Kind == CommonLinqQueryDatasetTransformDefinitionJoinType.Inner)
        {
            // Builds (l, r) => new Row { ... } with no null guard, because an inner join only
            // pairs elements that actually match.
            var selector = Expression.Lambda(
                Expression.MemberInit(
                    Expression.New(rowType),
                    BindFields(fields, rowType, leftParameter, rightParameter, false)),
                leftParameter,
                rightParameter);

            // Type arguments are TOuter, TInner, TKey and TResult. The lambdas are quoted because
            // Queryable methods take expression trees, not delegates.
            currentBody = Expression.Call(
                typeof(Queryable),
                nameof(Queryable.Join),
                new[] { elementType, joined.ElementType, leftKey.Body.Type, rowType },
                currentBody,
                joinedExpression,
                Expression.Quote(leftKey),
                Expression.Quote(rightKey),
                Expression.Quote(selector));
        }
        else
        {
            // IEnumerable<R> matches the group argument that GroupJoin passes to its result
            // selector.
            var rightsType = typeof(IEnumerable<>).MakeGenericType(joined.ElementType);
            // The pair type carries each left element together with its group of matching right
            // elements.
            var pairType = await context.GenerateTypeAsync(
                string.Empty,
                new[] { ("Left", elementType), ("Rights", rightsType) },
                cancellationToken).ConfigureAwait(false);

            var rightsParameter = Expression.Parameter(rightsType, "rs");
            using var rightsParameterScope = context.PushParameter(rightsParameter);

            var pairSelector = Expression.Lambda(
                Expression.MemberInit(
                    Expression.New(pairType),
                    Expression.Bind(pairType.GetProperty("Left")!, leftParameter),
                    Expression.Bind(pairType.GetProperty("Rights")!, rightsParameter)),
                leftParameter,
                rightsParameter);

            // GroupJoin keeps every left element, pairing it with a group of matches that may be
            // empty.
            var grouped = Expression.Call(
                typeof(Queryable),
                nameof(Queryable.GroupJoin),
                new[] { elementType, joined.ElementType, leftKey.Body.Type, pairType },
                currentBody,
                joinedExpression,
                Expression.Quote(leftKey),
                Expression.Quote(rightKey),
                Expression.Quote(pairSelector));

            var pairParameter = Expression.Parameter(pairType, "p");
            // This is a fresh right parameter, separate from the one in the right key lambda,
            // because it belongs to the SelectMany result selector.
            var rightElement = Expression.Parameter(joined.ElementType, "r");

            // Left columns are read through p.Left. Right columns are null-guarded because r can
            // be the default that DefaultIfEmpty supplies.
            var resultSelector = Expression.Lambda(
                Expression.MemberInit(
                    Expression.New(rowType),
                    BindFields(
                        fields,
                        rowType,
                        Expression.Property(pairParameter, pairType.GetProperty("Left")!),
                        rightElement,
                        true)),
                pairParameter,
                rightElement);

            // Enumerable.DefaultIfEmpty is used because Rights is an IEnumerable. An empty group
            // yields one default element, so the left row is kept with null right columns.
            var defaultIfEmpty = Expression.Lambda(
                Expression.Call(
                    typeof(Enumerable),
                    nameof(Enumerable.DefaultIfEmpty),
                    new[] { joined.ElementType },
                    Expression.Property(pairParameter, pairType.GetProperty("Rights")!)),
                pairParameter);

            // SelectMany flattens the groups. A left element with two matches gives two rows, and
            // one with no match gives one row with null right columns.
            currentBody = Expression.Call(
                typeof(Queryable),
                nameof(Queryable.SelectMany),
                new[] { pairType, joined.ElementType, rowType },
                grouped,
                Expression.Quote(defaultIfEmpty),
                Expression.Quote(resultSelector));
        }

        // The generated row type becomes the element type seen by later transforms.
        return CreateResult(context, currentBody, rowType);
    }

    /// <summary>
    /// Left copies a left property, Right copies a right property, and RightNested puts the whole
    /// right element into a single column.
    /// </summary>
    private enum JoinFieldSource
    {
        Left,
        Right,
        RightNested,
    }

    /// <summary>
    /// Property is null only for RightNested. Type can differ from the property's type when
    /// GetFields widens it to nullable.
    /// </summary>
    private sealed record JoinField(
        string Name,
        JoinFieldSource Source,
        PropertyInfo? Property,
        Type Type);

    /// <summary>
    /// Produces one binding per field, in list order. The guard flag is true only on the GroupJoin
    /// path. A RightNested column binds the right expression itself, so an unmatched reference-type
    /// element leaves that column null.
    /// </summary>
    private static List<MemberBinding> BindFields(
        IReadOnlyList<JoinField> fields,
        Type rowType,
        Expression left,
        Expression right,
        bool nullGuardRight)
    {
        var bindings = new List<MemberBinding>();
        foreach (var field in fields)
        {
            Expression value;

            if (field.Source == JoinFieldSource.Left)
            {
                value = Expression.Property(left, field.Property!);
            }
            else if (field.Source == JoinFieldSource.RightNested)
            {
                value = right;
            }
            else
            {
                value = BindValue(right, field.Property!, field.Type, nullGuardRight);
            }

            bindings.Add(Expression.Bind(rowType.GetProperty(field.Name)!, value));
        }
        return bindings;
    }

    /// <summary>
    /// Returns right.Property, or, when enabled and right is a reference type, right == null ?
    /// fallback : value.
    /// </summary>
    internal static Expression BindValue(Expression right, PropertyInfo property, Type targetType, bool enabled)
    {
        var access = Expression.Property(right, property);

        // A value-type element cannot be null, so it gets no guard. On the Inner path the guard is
        // disabled.
        if (!enabled || right.Type.IsValueType)
        {
            return access;
        }

        var nullCheck = Expression.Equal(right, Expression.Constant(null, right.Type));

        // Both branches of a Condition need the same type, so the access is converted. For
        // example, an int Age widened to int? becomes r == null ? default(int?) : (int?)r.Age.
        if (Nullable.GetUnderlyingType(targetType) is not null)
        {
            return Expression.Condition(
                nullCheck,
                Expression.Default(targetType),
                Expression.Convert(access, targetType));
        }

        // When called from BindFields, GetFields has already widened value types on this path, so
        // the target here is a reference type and a typed null constant fits.
        return Expression.Condition(
            nullCheck,
            Expression.Constant(null, targetType),
            access);
    }

    private static IReadOnlyList<JoinField> GetFields(
        Type leftType,
        Type rightType,
        CommonLinqQueryDatasetTransformDefinitionJoin join)
    {
        var fields = new List<JoinField>();
        var taken = new HashSet<string>();

        // Left properties are registered first and keep their own names, so they win every name
        // clash.
        foreach (var property in leftType.GetProperties(BindingFlags.Instance | BindingFlags.Public))
        {
            fields.Add(new JoinField(property.Name, JoinFieldSource.Left, property, property.PropertyType));
            taken.Add(property.Name);
        }

        // A non-blank As collapses the whole right side into one column of the right element type,
        // which is not widened.
        if (!string.IsNullOrWhiteSpace(join.As))
        {
            fields.Add(new JoinField(MakeUnique(join.As, taken), JoinFieldSource.RightNested, null, rightType));
            return fields;
        }

        foreach (var property in rightType.GetProperties(BindingFlags.Instance | BindingFlags.Public))
        {
            // Clashing right names are prefixed with the right type's name. For example, Id on an
            // Order becomes Order_Id, or Order_Id_2 if that is taken too. Names that do not clash
            // still pass through MakeUnique so they are reserved.
            var name = taken.Contains(property.Name)
                ? MakeUnique($"{rightType.Name}_{property.Name}", taken)
                : MakeUnique(property.Name, taken);

            var type = property.PropertyType;
            // Every kind but Inner takes the left-join path, where a missing match gives null, so
            // non-nullable value columns are widened, for example int to int?.
            if (join.Kind != CommonLinqQueryDatasetTransformDefinitionJoinType.Inner
                && type.IsValueType && Nullable.GetUnderlyingType(type) is null)
            {
                type = typeof(Nullable<>).MakeGenericType(type);
            }

            fields.Add(new JoinField(name, JoinFieldSource.Right, property, type));
        }

        return fields;
    }

    /// <summary>
    /// HashSet.Add returns false when the name is already present. The loop tries name, then
    /// name_2, name_3 and so on, and the first free candidate is reserved and returned.
    /// </summary>
    private static string MakeUnique(string name, HashSet<string> taken)
    {
        var candidate = name;
        var suffix = 2;
        while (!taken.Add(candidate))
        {
            candidate = $"{name}_{suffix++}";
        }
        return candidate;
    }
}
