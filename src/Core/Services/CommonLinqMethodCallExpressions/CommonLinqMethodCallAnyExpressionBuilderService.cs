using BuildingBlocks.CommonLinq.Abstractions;
using System.Linq.Expressions;

namespace BuildingBlocks.CommonLinq.Core.Services.CommonLinqMethodCallExpressions;

/// <summary>
/// Builds CALL <c>ANY(target[, predicateLambda])</c> to
/// <c>Queryable.Any</c>/<c>Enumerable.Any</c>. The predicate lambda is
/// optional: <c>ANY(Dates)</c> is "has rows", <c>ANY(Dates, x =&gt; ...)</c> is
/// "has rows matching the predicate". An inline lambda is wrapped in
/// <see cref="Expression.Quote"/> for remote <c>Queryable</c> providers (see
/// <see cref="AbstractCommonLinqExpressionBuilderService{TInput}.PrepareLambdaArgument"/>).
/// </summary> 
public class CommonLinqMethodCallAnyExpressionBuilderService : AbstractCommonLinqMethodCallExpressionBuilderService
{
    private const string ANY = "ANY";

    /// <summary>
    /// Matching uses the invariant culture, so "any" and "Any" both map to ANY.
    /// </summary>
    private static string? MAP_METHOD(string m) => m.ToUpperInvariant() switch { ANY => ANY, _ => null };

    public override bool CanBuildExpression(ICommonLinqExpressionBuilderContext context, Abstractions.IHasCommonLinqMethodCallExpression args)
        => !string.IsNullOrEmpty(MAP_METHOD(args.Method));

    /// <summary>
    /// The result is a bool-typed call. With no argument it tests for any row, and with a lambda it
    /// tests for any row that satisfies it.
    /// </summary>
    public override async Task<Expression> BuildExpressionAsync(ICommonLinqExpressionBuilderContext context, Abstractions.IHasCommonLinqMethodCallExpression args, CancellationToken cancellationToken)
    {
        var target = await args.Target.BuildExpressionAsync(context, cancellationToken).ConfigureAwait(false);
        var elementType = GetElementType(target.Type) ?? throw new InvalidOperationException($"Method '{args.Method}' requires a collection target, got '{target.Type}'.");
        bool queryable = IsQueryableTarget(target);

        // No predicate (ANY(Dates)): plain existence check
        if (args.Args.Count == 0)
        {
            return Expression.Call(GetMethodsType(queryable), "Any", [elementType], target);
        }

        // the optional predicate: an x => bool lambda
        var predicate = await BuildLambdaArgumentAsync(context, args, [elementType], 0, cancellationToken).ConfigureAwait(false);
        // A predicate whose body is not bool is rejected before Expression.Call, which would
        // otherwise fail with a less specific binding error.
        EnsureBoolPredicate(predicate, args.Method);

        return Expression.Call(
            GetMethodsType(queryable), "Any", [elementType],
            target, PrepareLambdaArgument(predicate, queryable));
    }
}
