using BuildingBlocks.CommonLinq.Abstractions;
using System.Linq.Expressions;

namespace BuildingBlocks.CommonLinq.Core.Services.CommonLinqMethodCallExpressions;

/// <summary> 
/// Builds CALL <c>WHERE(target, predicateLambda)</c> to
/// <c>Queryable.Where</c>/<c>Enumerable.Where</c> with a predicate lambda.
/// From a query context LINQ expression (IQueryable) is built to if any provider is <see cref="IQueryable"/>
/// <para>and LINQ predicate expression to Enumerable.Where extension method if all providers are <see cref="IEnumerable"/>.</para>
/// </summary> 
public class CommonLinqMethodCallWhereExpressionBuilderService : AbstractCommonLinqMethodCallExpressionBuilderService
{
    private const string WHERE = "WHERE";

    /// <summary>
    /// ToUpper uses the current culture here, unlike the invariant comparison in the ANY and FIRST
    /// handlers.
    /// </summary>
    private static string? MAP_METHOD(string m) => m.ToUpper() switch { WHERE => WHERE, _ => null };

    public override bool CanBuildExpression(ICommonLinqExpressionBuilderContext context, Abstractions.IHasCommonLinqMethodCallExpression args)
        => !string.IsNullOrEmpty(MAP_METHOD(args.Method));

    public override async Task<Expression> BuildExpressionAsync(ICommonLinqExpressionBuilderContext context, Abstractions.IHasCommonLinqMethodCallExpression args, CancellationToken cancellationToken)
    {
        var target = await args.Target.BuildExpressionAsync(context, cancellationToken).ConfigureAwait(false);
        var elementType = GetElementType(target.Type) ?? throw new InvalidOperationException($"Method '{args.Method}' requires a collection target, got '{target.Type}'.");
        bool queryable = IsQueryableTarget(target);

        // The predicate is read from slot 0. Unlike ANY and FIRST, WHERE has no form without a
        // predicate.
        var predicate = await BuildLambdaArgumentAsync(context, args, [elementType], 0, cancellationToken).ConfigureAwait(false);
        EnsureBoolPredicate(predicate, args.Method);

        // the lambda arrives wrapped in Expression.Quote for remote Queryable providers
        return Expression.Call(
            GetMethodsType(queryable), "Where", [elementType],
            target, PrepareLambdaArgument(predicate, queryable));
    }
}
