using BuildingBlocks.CommonLinq.Abstractions;
using System.Collections;
using System.Linq.Expressions;
using System.Reflection;

namespace BuildingBlocks.CommonLinq.Core.Services.CommonLinqMethodCallExpressions;

/// <summary>
/// Builds CALL <c>&lt;SQL agg&gt;(target[, lambda])</c> — SQL aggregate
/// functions declared on <see cref="CommonLinqSupportedSqlEfFunctions"/>.
/// <para>
/// The optional argument is a lambda projecting the column from each row;
/// without it the row itself is the column. The column values are converted
/// to <c>double?</c> unless they already are, and the first compatible
/// overload named like the aggregate is called.
/// </para>
/// </summary>
public class CommonLinqMethodCallAggSQLExpressionBuilderService : AbstractCommonLinqMethodCallExpressionBuilderService
{
    public override bool CanBuildExpression(ICommonLinqExpressionBuilderContext context, Abstractions.IHasCommonLinqMethodCallExpression args)
        => !string.IsNullOrEmpty(SupportedSQLAggregateRuleOps.OP_MAP(args.Method));

    /// <summary>
    /// The column is always funnelled to double? before the SQL function is picked. For example,
    /// SUM(Prices, p =&gt; p.Gross) becomes Select(p =&gt; p.Gross) followed by Select(v =&gt;
    /// (double?)v).
    /// </summary>
    public override async Task<Expression> BuildExpressionAsync(ICommonLinqExpressionBuilderContext context, Abstractions.IHasCommonLinqMethodCallExpression args, CancellationToken cancellationToken)
    {
        string op = SupportedSQLAggregateRuleOps.OP_MAP(args.Method)!;

        // NOTE: target needs to be converted from ( any ) to value type
        // ( any ) -> SUM([GrossPrice], SelectedGross) --> Enumerable.Sum(Enumerable.Select(object, (value).SelectedGross),value => (Nullable<double>)Convert(value, Nullable`1)))
        // ( numeric ) -> SUM([GrossPrice]) --> Enumerable.Sum(list) --> works if item is comparable (namely nonnull value type) 
        // ( numeric ) -> SUM(' ') --> does not works if item is comparable (namely nonnull value type) 


        // NOTE: instead of (object) -> (value type), cast as a value type 

        var target = await args.Target.BuildExpressionAsync(context, cancellationToken).ConfigureAwait(false);
        var elementType = GetElementType(target.Type) ?? throw new InvalidOperationException($"Aggregate '{args.Method}' requires a collection target, got '{target.Type}'.");
        bool queryable = IsQueryableTarget(target);
        var methodsType = GetMethodsType(queryable);

        // Apply Selector (value trasnformation) if any 
        Expression source = target;

        // Datatype of source
        Type elementSourceType = elementType;

        // With a selector, the aggregate's input type becomes the selector's return type, not the
        // row type.
        if (args.Args.Count > 0) // if have selector 
        {
            var selector = await BuildLambdaArgumentAsync(context, args, [elementType], 0, cancellationToken).ConfigureAwait(false);

            // Apply selector before apply aggregate (object)

            source = Expression.Call(methodsType, "Select", [elementType, selector.ReturnType], target, PrepareLambdaArgument(selector, queryable));

            elementSourceType = selector.ReturnType;
        }

        // Sequences that are already double? skip the extra Select. Every other type gets a
        // Convert, which throws at build time if no conversion to double? exists.
        if (elementSourceType != typeof(double?))
        {
            // object to sum( nullable<double> )

            var propParam = Expression.Parameter(elementSourceType, "v");
            var convert = Expression.Convert(propParam, typeof(double?));
            var toExpression = Expression.Lambda(convert, propParam);

            // The conversion lambda goes through PrepareLambdaArgument so it is quoted for
            // Queryable sources, the same as the user selector.
            source = Expression.Call(methodsType, "Select", [elementSourceType, typeof(double?)], source, PrepareLambdaArgument(toExpression, queryable));
        }

        // Name matching is case-insensitive and may return several overloads. An op with no
        // matching method gives an empty set, and BuildBestCall then finds nothing.
        var candidates = EfFunction(op);

        // If no overload accepts the prepared double? sequence, the build fails here instead of at
        // query execution.
        return BuildBestCall(candidates, [source], null) ?? throw NoOverloadException(args.Method, [source]);
    }

    /// <summary>
    /// Every public static method of <see cref="CommonLinqSupportedSqlEfFunctions"/>
    /// named <paramref name="op"/> (case-insensitive); the caller picks the
    /// first overload that fits the actual column.
    /// </summary>
    internal static IEnumerable<MethodInfo> EfFunction(string op)
        => typeof(CommonLinqSupportedSqlEfFunctions).GetMethods(BindingFlags.Public | BindingFlags.Static)
            .Where(f => f.Name.Equals(op, StringComparison.OrdinalIgnoreCase));
}
