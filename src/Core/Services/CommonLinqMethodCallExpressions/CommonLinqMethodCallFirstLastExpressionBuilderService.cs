/*
 * Maps FIRST, FIRSTORDEFAULT, LAST and LASTORDEFAULT, in any letter case, to the LINQ method of
 * the same meaning and calls it on the built target, with an optional predicate lambda over the
 * element type. Queryable or Enumerable is chosen from the target, so the call matches the kind of
 * source it runs on.
 */
using BuildingBlocks.CommonLinq.Abstractions;
using System.Linq.Expressions;

namespace BuildingBlocks.CommonLinq.Core.Services.CommonLinqMethodCallExpressions;

/// <summary> 
/// Builds CALL <c>FIRST</c>/<c>FIRSTORDEFAULT</c>/<c>LAST</c>/<c>LASTORDEFAULT</c>(target[, predicateLambda]) to Queryable/Enumerable.{First|FirstOrDefault|Last|LastOrDefault}.
/// </summary> 
public class CommonLinqMethodCallFirstLastExpressionBuilderService : AbstractCommonLinqMethodCallExpressionBuilderService
{
    private const string FIRST = "FIRST";
    private const string FIRSTORDEFAULT = "FIRSTORDEFAULT";
    private const string LAST = "LAST";
    private const string LASTORDEFAULT = "LASTORDEFAULT";

    /// <summary>
    /// ToUpperInvariant makes the match case-insensitive, e.g. 'firstOrDefault' maps to
    /// FIRSTORDEFAULT, and any other name maps to null so CanBuildExpression returns false.
    /// </summary>
    private static string? MAP_METHOD(string m) => m.ToUpperInvariant() switch { FIRST => FIRST, FIRSTORDEFAULT => FIRSTORDEFAULT, LAST => LAST, LASTORDEFAULT => LASTORDEFAULT, _ => null };

    public override bool CanBuildExpression(ICommonLinqExpressionBuilderContext context, Abstractions.IHasCommonLinqMethodCallExpression args)
        => !string.IsNullOrEmpty(MAP_METHOD(args.Method));

    public override async Task<Expression> BuildExpressionAsync(ICommonLinqExpressionBuilderContext context, Abstractions.IHasCommonLinqMethodCallExpression args, CancellationToken cancellationToken)
    {
        string op = MAP_METHOD(args.Method)!;

        var target = await args.Target.BuildExpressionAsync(context, cancellationToken).ConfigureAwait(false);
        var elementType = GetElementType(target.Type) ?? throw new InvalidOperationException($"Method '{args.Method}' requires a collection target, got '{target.Type}'.");
        bool queryable = IsQueryableTarget(target);

        // When nothing matches, the OrDefault forms return the element type's default instead of
        // throwing when the call runs.
        var methodName = op switch
        {
            FIRST => "First",
            FIRSTORDEFAULT => "FirstOrDefault",
            LAST => "Last",
            _ => "LastOrDefault"
        };


        if (args.Args.Count == 0) // no predicate
        {
            return Expression.Call(
                GetMethodsType(queryable), methodName, [elementType],
                target);
        }

        // the optional predicate: an x => bool lambda
        var predicate = await BuildLambdaArgumentAsync(context, args, [elementType], 0, cancellationToken).ConfigureAwait(false);
        EnsureBoolPredicate(predicate, args.Method);

        // The predicate goes through PrepareLambdaArgument so it fits the Queryable or Enumerable
        // overload chosen for the target.
        return Expression.Call(
            GetMethodsType(queryable), methodName, [elementType],
            target, PrepareLambdaArgument(predicate, queryable));
    }
}
