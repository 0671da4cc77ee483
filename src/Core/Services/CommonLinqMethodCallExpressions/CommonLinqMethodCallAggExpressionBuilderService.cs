/*
 * Turns a SUM, AVG, COUNT, MAX or MIN call into a LINQ method call on a collection expression.
 * SupportedCSharpAggregateRuleOps.OP_MAP maps the method name to an op. The target is built first
 * to learn its element type and whether it is queryable. An optional first argument is then built
 * as a one-parameter lambda over that element type. The op and the presence of a selector pick the
 * overload by name and generic arguments, which Expression.Call resolves when the tree is built.
 */
using BuildingBlocks.CommonLinq.Abstractions;
using System.Linq.Expressions;

namespace BuildingBlocks.CommonLinq.Core.Services.CommonLinqMethodCallExpressions;

/// <summary>
/// Builds CALL <c>&lt;agg&gt;(target[, lambda])</c> — single-parameter lambda
/// aggregates: SUM / AVG / COUNT / MAX / MIN. Standard deviation and variance
/// are SQL-only.
/// With no arguments the target must be a collection of numbers
/// (<c>values.Sum()</c>); with a lambda it selects/counts an expression over
/// each row.
/// </summary>
public class CommonLinqMethodCallAggExpressionBuilderService : AbstractCommonLinqMethodCallExpressionBuilderService
{
    public override bool CanBuildExpression(ICommonLinqExpressionBuilderContext context, Abstractions.IHasCommonLinqMethodCallExpression args)
        => !string.IsNullOrEmpty(SupportedCSharpAggregateRuleOps.OP_MAP(args.Method));

    public override async Task<Expression> BuildExpressionAsync(ICommonLinqExpressionBuilderContext context, Abstractions.IHasCommonLinqMethodCallExpression args, CancellationToken cancellationToken)
    {
        // The null-forgiving operator relies on CanBuildExpression having matched the same method
        // name first.
        string op = SupportedCSharpAggregateRuleOps.OP_MAP(args.Method)!;

        var target = await args.Target.BuildExpressionAsync(context, cancellationToken).ConfigureAwait(false);
        var elementType = GetElementType(target.Type) ?? throw new InvalidOperationException($"Aggregate '{args.Method}' requires a collection target, got '{target.Type}'.");
        bool queryable = IsQueryableTarget(target);
        var methodsType = GetMethodsType(queryable);

        // Only argument 0 is read here, and it becomes a lambda whose single parameter has the
        // element type, e.g. p => p.Price over rows of Order.
        var selector = args.Args.Count > 0
            ? await BuildLambdaArgumentAsync(context, args, [elementType], 0, cancellationToken).ConfigureAwait(false)
            : null;
        var selectorArg = selector is null ? null : PrepareLambdaArgument(selector, queryable);

        // Without a selector, Sum and Average use the non-generic numeric overloads, so the
        // element type itself must be numeric or Expression.Call throws. Max and Min with a
        // selector need two type arguments, source and result, e.g. [Order, decimal] for
        // MAX(Orders, o => o.Total).
        return (op, selectorArg) switch
        {
            // SUM
            ("SUM", null) => Expression.Call(methodsType, "Sum", Type.EmptyTypes, target), // values.Sum()
            ("SUM", not null) => Expression.Call(methodsType, "Sum", [elementType], target, selectorArg), // values.Sum(function)

            // AVG
            ("AVG", null) => Expression.Call(methodsType, "Average", Type.EmptyTypes, target), // values.Average()
            ("AVG", not null) => Expression.Call(methodsType, "Average", [elementType], target, selectorArg), // values.Average(function)

            // COUNT
            ("COUNT", null) => Expression.Call(methodsType, "Count", [elementType], target), // values.Count()
            ("COUNT", not null) => Expression.Call(methodsType, "Count", [elementType], target, selectorArg), // values.Count(function)


            // MAX
            ("MAX", null) => Expression.Call(methodsType, "Max", [elementType], target), // values.Max()
            ("MAX", not null) => Expression.Call(methodsType, "Max", [elementType, selector!.ReturnType], target, selectorArg!), // values.Max(function)



            // MIN
            ("MIN", null) => Expression.Call(methodsType, "Min", [elementType], target), // values.Min()
            ("MIN", not null) => Expression.Call(methodsType, "Min", [elementType, selector!.ReturnType], target, selectorArg!), // values.Min(function)


            _ => throw new NotSupportedException("Aggregate '" + args.Method + "' is not supported by LINQ (STD, STDEV, STDEVP, VAR, VARP are SQL-only).")
        };
    }
}
