/*
 * Turns a group transform definition into a LINQ expression tree that groups the current query,
 * projects each group into a row of keys and aggregates, and can then filter those rows.
 * BuildExpressionAsync builds key expressions against a pushed element parameter and picks a key
 * shape: a constant, a single value, or a resolved or generated composite type. It then calls
 * Queryable.GroupBy, builds aggregates against a pushed grouping parameter, binds keys and
 * aggregates into a row type, and calls Queryable.Select and, when a having lambda results,
 * Queryable.Where. BuildAggregateAsync either hands ops known to the shared map to the expression
 * builder as a method call on the group, or builds Count, distinct-count or Enumerable
 * Sum/Average/Min/Max calls itself, with FindAggregate choosing the overload by field type.
 */
using System.Linq.Expressions;
using System.Reflection;
using BuildingBlocks.CommonLinq.Contracts;
using BuildingBlocks.CommonLinq.Abstractions;
using Google.Protobuf.Collections;

namespace BuildingBlocks.CommonLinq.Core.Services.CommonLinqQueryDatasetTransforms;

public class CommonLinqQueryDatasetGroupTransformHandler : AbstractCommonLinqQueryDatasetTransformHandler
{
    /// <summary>
    /// Op names are lowercase because ops are lowercased before they are compared, so "SUM" becomes
    /// "sum" and matches.
    /// </summary>
    private const string count = nameof(count);
    private const string min = nameof(min);
    private const string max = nameof(max);
    private const string sum = nameof(sum);
    private const string avg = nameof(avg);
    private const string countdistinct = nameof(countdistinct);
    private const string stringagg = nameof(stringagg);

    public override CommonLinqQueryDatasetTransformDefinition.ValueOneofCase HandledCase =>
        CommonLinqQueryDatasetTransformDefinition.ValueOneofCase.Group;

    public override async Task<CommonLinqQueryDatasetResult> BuildExpressionAsync(
        CommonLinqQueryDatasetTransformDefinition transformDefinition, CommonLinqQueryDatasetOptions commonLinqQueryDatasetOptions,
        ICommonLinqExpressionBuilderContext context, CommonLinqQueryDatasetResult currentExpression,
        CancellationToken cancellationToken)
    {
        var elementType = GetElementType(currentExpression);
        var group = transformDefinition.Group;

        // Each alias becomes a property name, both on the composite key type and on the row type.
        var keys = new (Expression Expression, string Alias)[group.Keys.Count];
        var parameter = Expression.Parameter(elementType, "gk");
        // The scope is disposed only when the method returns, so key definitions resolve parameter
        // references to "gk".
        using var parameterScope = context.PushParameter(parameter);
        for (var i = 0; i < group.Keys.Count; i++)
        {
            var gKey = group.Keys[i];
            keys[i] = (await gKey.BuildExpressionAsync(context, cancellationToken)
                .ConfigureAwait(false), gKey.Alias);
        }

        Type keyType;
        Expression keyExpression;
        // A constant key puts every element into one group, so the aggregates cover the whole
        // input and the row holds only aggregates.
        if (keys.Length == 0)
        {
            keyExpression = Expression.Constant(1);
            keyType = typeof(int);
        }
        else if (keys.Length == 1)
        {
            // With one key, the group's Key is the value itself, which is why the row binding
            // below reads g.Key directly.
            keyExpression = keys[0].Expression;
            keyType = keyExpression.Type;
        }
        else
        {
            // A named key type must expose a property per alias; otherwise GetProperty returns
            // null and the binding fails.
            if (!string.IsNullOrEmpty(group.GroupKeysType))
            {
                if (context.TryGetType(group.GroupKeysType, out var keyTypeFetched))
                {
                    keyType = keyTypeFetched!;
                }
                else
                {
                    throw new InvalidDataException("Error while resolve type " + group.GroupKeysType);
                }
            }
            else
            {
                // For element type Order with aliases Region and Year, the generated name is
                // "OrderAggKRegionKYear", with one property per alias typed like its key
                // expression.
                keyType = await context
                    .GenerateTypeAsync(
                        elementType.Name + "AggK" + string.Join("K", keys.Select(key => key.Alias)), keys
                            .Select(key => (key.Alias, key.Expression.Type))
                            , cancellationToken).ConfigureAwait(false);
            }

            // This builds new KeyType { Region = ..., Year = ... } inside the GroupBy lambda.
            keyExpression = Expression.MemberInit(
                Expression.New(keyType),
                keys.Select(k => Expression.Bind(keyType.GetProperty(k.Alias)!, k.Expression)));
        }

        // The lambda is quoted so the provider receives an expression tree instead of a compiled
        // delegate.
        var grouped = Expression.Call(
            typeof(Queryable),
            "GroupBy",
            [elementType, keyType],
            currentExpression.ExpressionCurrentBody,
            Expression.Quote(Expression.Lambda(keyExpression, parameter)));

        // IGrouping<TKey, TElement> is the element type of the GroupBy result; "g" stands for one
        // group in the Select lambda and in every aggregate.
        var groupingType = typeof(IGrouping<,>).MakeGenericType(keyType, elementType);
        var groupParameter = Expression.Parameter(groupingType, "g");
        using var groupParameterScope = context.PushParameter(groupParameter);

        var aggregates = new (Expression Expression, string Alias)[group.Aggregates.Count];
        for (var i = 0; i < group.Aggregates.Count; i++)
        {
            var aggregate = group.Aggregates[i];
            aggregates[i] = (await BuildAggregateAsync(aggregate, context, elementType, groupParameter, cancellationToken)
                .ConfigureAwait(false), aggregate.As);
        }

        Type rowType;
        if (!string.IsNullOrEmpty(group.GroupProjectType))
        {
            if (context.TryGetType(group.GroupProjectType, out var rowTypeFetched))
            {
                rowType = rowTypeFetched!;
            }
            else
            {
                throw new InvalidDataException("Error while resolve type " + group.GroupProjectType);
            }
        }
        else
        {
            // The row type name extends the key name with "AggV" and the aggregate aliases, e.g.
            // "OrderAggKRegionAggVTotal"; its properties list keys first, then aggregates.
            rowType = await context
                .GenerateTypeAsync(
                    elementType.Name + "AggK" + string.Join("K", keys.Select(key => key.Alias)) + "AggV" +
                    string.Join("V", aggregates.Select(key => key.Alias)), keys
                        .Select(key => (key.Alias, key.Expression.Type))
                        .Concat(aggregates.Select(key => (key.Alias, key.Expression.Type)))
                    , cancellationToken).ConfigureAwait(false);
        }

        var bindings = new List<MemberBinding>();
        for (var i = 0; i < keys.Length; i++)
        {
            var keyMember = Expression.Property(groupParameter, "Key");
            // For several keys the value is g.Key.Alias on the composite; with zero keys this loop
            // does not run, so the constant key never reaches the row.
            var value = keys.Length == 1 ? keyMember : Expression.Property(keyMember, keys[i].Alias);
            bindings.Add(Expression.Bind(rowType.GetProperty(keys[i].Alias)!, value));
        }

        foreach (var (expression, alias) in aggregates)
        {
            bindings.Add(Expression.Bind(rowType.GetProperty(alias)!, expression));
        }

        // The result is g => new RowType { keys..., aggregates... }.
        var selector = Expression.Lambda(Expression.MemberInit(Expression.New(rowType), bindings), groupParameter);

        var query = Expression.Call(
            typeof(Queryable),
            "Select",
            [groupingType, rowType], grouped, Expression.Quote(selector));

        if (group.Having != null)
        {
            // The having clause is built against the projected query, so it refers to row
            // properties by alias rather than to the original element's members.
            var (havingExpression, _) = await GetOrConvertToLambdaExpressionAsync(group.Having, context, query,
                null, cancellationToken).ConfigureAwait(false);
            // When the conversion yields no expression, the query is left unfiltered.
            if (havingExpression != null)
            {
                query = Expression.Call(typeof(Queryable), "Where", [rowType], query, havingExpression);
            }
        }

        // From here on the row type is the element type seen by later transforms.
        return CreateResult(context, query, rowType);
    }

    /// <summary>
    /// Returns an expression that reduces the group parameter to one value.
    /// </summary>
    private static async Task<Expression> BuildAggregateAsync(CommonLinqQueryDatasetTransformDefinitionGroupAggregateField aggregate,
        ICommonLinqExpressionBuilderContext context, Type elementType, ParameterExpression groupParameter,
        CancellationToken cancellationToken)
    {
        // A count with no field or expression becomes g.Count(), counting every element of the
        // group.
        if (aggregate.IsQueryAggregateOpCount() &&
            aggregate.ValueCase == CommonLinqQueryDatasetTransformDefinitionGroupAggregateField.ValueOneofCase.None)
        {
            return Expression.Call(typeof(Enumerable), "Count", [elementType], groupParameter);
        }

        // For ops known to the shared map, a method call named by Op is built on the group; its
        // single argument is, for a field, a lambda whose parameter reuses the group parameter's
        // name and whose body names the field, or else the given expression.
        if (AbstractCommonLinqExpressionBuilderService.SupportedSQLAggregateRuleOps.OP_MAP(
                aggregate.Op.ToLower()) != null)
        {
            // Pushing the group parameter lets the target reference by name resolve to it.
            using var parameterContext = context.PushParameter(groupParameter);
            CommonLinqExpression methodCallExpression = new()
            {
                ExprMethodCall = new CommonLinqMethodCallExpression
                {
                    Target = new CommonLinqExpression
                    {
                        ExprParam = groupParameter.Name
                    },
                    Method = aggregate.Op
                }
            };
            RepeatedField<CommonLinqExpression> args = methodCallExpression.ExprMethodCall.Args;
            args.Add(aggregate is { ValueCase: CommonLinqQueryDatasetTransformDefinitionGroupAggregateField.ValueOneofCase.Field }
                ? new CommonLinqExpression
                {
                    ExprLambda = new CommonLinqLambdaExpression
                    {
                        Body = new CommonLinqExpression { ExprParam = aggregate.Field },
                        Params = { groupParameter.Name }
                    }
                }
                : aggregate.Expr);
            return await methodCallExpression.BuildExpressionAsync(context, cancellationToken)
                .ConfigureAwait(false);
        }
        else
        {
            // The field is built relative to a single element "x" and is wrapped in a lambda by
            // each case below.
            var itemParameter = Expression.Parameter(elementType, name: "x");
            using var parameterContext = context.PushParameter(itemParameter);
            var field = await (aggregate is { ValueCase: CommonLinqQueryDatasetTransformDefinitionGroupAggregateField.ValueOneofCase.Field }
                ? new CommonLinqExpression
                {
                    ExprParam = aggregate.Field
                }.BuildExpressionAsync(context, cancellationToken)
                : aggregate.Expr.BuildExpressionAsync(context, cancellationToken)).ConfigureAwait(false);
            switch (aggregate.Op.ToLower())
            {
                case count:
                {
                    // A non-nullable value type can never be null, so all elements are counted; an
                    // int field gives g.Count(), while a string or int? field gives g.Count(x =>
                    // field != null), which skips nulls.
                    if (field.Type.IsValueType && Nullable.GetUnderlyingType(field.Type) == null)
                    {
                        return Expression.Call(typeof(Enumerable), "Count", [elementType], groupParameter);
                    }

                    return Expression.Call(
                        typeof(Enumerable),
                        "Count",
                        [elementType],
                        groupParameter,
                        Expression.Lambda(Expression.NotEqual(field, Expression.Constant(null, field.Type)),
                            itemParameter));
                }
                case countdistinct:
                {
                    // This builds g.Select(x => field).Distinct().Count(); Enumerable.Distinct
                    // keeps null as one distinct value.
                    var selectCall = Expression.Call(
                        typeof(Enumerable),
                        "Select",
                        [elementType, field.Type],
                        groupParameter,
                        Expression.Lambda(field, itemParameter));

                    return Expression.Call(
                        typeof(Enumerable),
                        "Count",
                        [field.Type],
                        Expression.Call(typeof(Enumerable), "Distinct", [field.Type], selectCall));
                }
                case sum:
                case avg:
                case min:
                case max:
                    // These Enumerable methods have many overloads, so the one taking a selector
                    // that returns the field's type is looked up.
                    return Expression.Call(FindAggregate(AggregateMethodName(aggregate.Op), elementType, field.Type),
                        groupParameter, Expression.Lambda(field, itemParameter));
                default:
                    // Any other op that is not in the shared map is rejected here.
                    throw new NotSupportedException($"Aggregate {aggregate.Op} is not supported.");
            }
        }
    }

    /// <summary>
    /// Maps a lowercased op to its Enumerable method name.
    /// </summary>
    private static string AggregateMethodName(string op) => op.ToLower() switch
    {
        sum => "Sum",
        avg => "Average",
        min => "Min",
        max => "Max",
        _ => throw new NotSupportedException($"Aggregate {op} has no LINQ method mapping.")
    };

    /// <summary>
    /// Scans the public static methods of Enumerable for a generic definition with the given name,
    /// one or two type arguments and exactly the parameters (IEnumerable&lt;&gt;, Func&lt;,&gt;),
    /// then returns the first one whose selector returns exactly the field type.
    /// </summary>
    private static MethodInfo FindAggregate(string name, Type elementType, Type fieldType)
    {
        foreach (var candidate in typeof(Enumerable).GetMethods(BindingFlags.Public | BindingFlags.Static))
        {
            if (!candidate.IsGenericMethodDefinition || !candidate.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            var arguments = candidate.GetGenericArguments();
            if (arguments.Length is < 1 or > 2)
            {
                continue;
            }

            var parameters = candidate.GetParameters();
            if (parameters.Length != 2 ||
                !parameters[0].ParameterType.IsGenericType ||
                parameters[0].ParameterType.GetGenericTypeDefinition() != typeof(IEnumerable<>) ||
                !parameters[1].ParameterType.IsGenericType ||
                parameters[1].ParameterType.GetGenericTypeDefinition() != typeof(Func<,>))
            {
                continue;
            }

            MethodInfo method;
            // MakeGenericMethod throws when a type argument violates a constraint, so such
            // candidates are skipped instead of ending the search.
            try
            {
                method = arguments.Length == 1
                    ? candidate.MakeGenericMethod(elementType)
                    : candidate.MakeGenericMethod(elementType, fieldType);
            }
            catch
            {
                continue;
            }

            // One-type-argument overloads fix the selector result, as Sum<T>(source, Func<T, int>)
            // does; the equality is exact, so an int? field matches only the nullable overload and
            // no widening is applied.
            if (method.GetParameters()[1].ParameterType.GetGenericArguments()[1] == fieldType)
            {
                return method;
            }
        }

        // When no overload fits the field type (Sum or Average of a short, for example), the
        // aggregate is refused by name.
        throw new NotSupportedException($"Aggregate {name} has no overload for a {fieldType.Name} field.");
    }
}
