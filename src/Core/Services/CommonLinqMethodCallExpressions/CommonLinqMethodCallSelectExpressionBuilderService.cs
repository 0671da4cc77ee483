using BuildingBlocks.CommonLinq.Abstractions;
using System.Linq.Expressions;

namespace BuildingBlocks.CommonLinq.Core.Services.CommonLinqMethodCallExpressions;

/// <summary> 
/// Builds CALL <c>SELECT(target, lambda)</c>
/// <para>to Queryable/Enumerable.Select extension methods with a selector lambda.</para>
/// From a query context LINQ expression (IQueryable) is built to if any provider is <see cref="IQueryable"/>
/// <para>and LINQ selector expression to Enumerable.Select extension method if all providers are <see cref="IEnumerable"/>.</para>
/// </summary> 
public class CommonLinqMethodCallSelectExpressionBuilderService : AbstractCommonLinqMethodCallExpressionBuilderService
{
    private const string SELECT = "SELECT";

    /// <summary>
    /// ToUpper uses the current culture here, unlike the invariant comparison in the ANY and FIRST
    /// handlers.
    /// </summary>
    private static string? MAP_METHOD(string m) => m.ToUpper() switch { SELECT => SELECT, _ => null };

    public override bool CanBuildExpression(ICommonLinqExpressionBuilderContext context, Abstractions.IHasCommonLinqMethodCallExpression args)
        => !string.IsNullOrEmpty(MAP_METHOD(args.Method));

    public override async Task<Expression> BuildExpressionAsync(ICommonLinqExpressionBuilderContext context, Abstractions.IHasCommonLinqMethodCallExpression args, CancellationToken cancellationToken)
    {
        var target = await args.Target.BuildExpressionAsync(context, cancellationToken).ConfigureAwait(false);
        var elementType = GetElementType(target.Type) ?? throw new InvalidOperationException($"Method '{args.Method}' requires a collection target, got '{target.Type}'.");
        bool queryable = IsQueryableTarget(target);

        // The selector lambda is always read from argument slot 0, with the element type as its
        // one parameter. SELECT has no argument-free form here.
        var selector = await BuildLambdaArgumentAsync(context, args, [elementType], 0, cancellationToken).ConfigureAwait(false);

        // The output type comes from the lambda body. For example, x => x.Age over a row with an
        // int Age gives Select<TRow, int>.
        var outType = selector.ReturnType;

        // the lambda arrives wrapped in Expression.Quote for remote Queryable providers
        return Expression.Call(
            GetMethodsType(queryable), "Select", [elementType, outType],
            target, PrepareLambdaArgument(selector, queryable));
    }
}
