/*
 * Turns a list of sort fields into an OrderBy or OrderByDescending call followed by ThenBy or
 * ThenByDescending calls. Each key is built while the element parameter x is pushed on the
 * context, so field names resolve against the element. The element type stays the same.
 */
using BuildingBlocks.CommonLinq.Abstractions;
using BuildingBlocks.CommonLinq.Contracts;

namespace BuildingBlocks.CommonLinq.Core.Services.CommonLinqQueryDatasetTransforms;

public class CommonLinqQueryDatasetSortTransformHandler : AbstractCommonLinqQueryDatasetTransformHandler
{
    public override CommonLinqQueryDatasetTransformDefinition.ValueOneofCase HandledCase => CommonLinqQueryDatasetTransformDefinition.ValueOneofCase.Sort;

    public override async Task<CommonLinqQueryDatasetResult> BuildExpressionAsync(
        CommonLinqQueryDatasetTransformDefinition transformDefinition,
        CommonLinqQueryDatasetOptions commonLinqQueryDatasetOptions,
        ICommonLinqExpressionBuilderContext context,
        CommonLinqQueryDatasetResult currentExpression,
        CancellationToken cancellationToken)
    {
        var elementType = GetElementType(currentExpression);
        var sort = transformDefinition.Sort;

        // An empty field list returns the input unchanged, and no parameter is pushed.
        if (sort.Fields.Count == 0)
        {
            return currentExpression;
        }

        var currentBody = currentExpression.ExpressionCurrentBody;

        var parameter = System.Linq.Expressions.Expression.Parameter(elementType, "x");
        using var _ = context.PushParameter(parameter);

        for (var index = 0; index < sort.Fields.Count; index++)
        {
            var field = sort.Fields[index];

            // A plain field name is wrapped as a parameter-access expression; any other case uses
            // the given expression directly.
            var keyDefinition = field.ValueCase == CommonLinqQuerySortField.ValueOneofCase.Field
                ? new CommonLinqExpression { ExprParam = field.Field }
                : field.Expr;

            var key = await keyDefinition.BuildExpressionAsync(context, cancellationToken).ConfigureAwait(false);

            // The first field starts the ordering and later ones refine it. For example, Name
            // ascending then Age descending gives OrderBy(x => x.Name).ThenByDescending(x =>
            // x.Age).
            var methodName = index == 0
                ? (field.Descending ? nameof(Queryable.OrderByDescending) : nameof(Queryable.OrderBy))
                : (field.Descending ? nameof(Queryable.ThenByDescending) : nameof(Queryable.ThenBy));

            var keyLambda = System.Linq.Expressions.Expression.Lambda(key, parameter);

            // Each call returns an IOrderedQueryable, which the ThenBy calls in later iterations
            // need as their source. The key type becomes TKey.
            currentBody = System.Linq.Expressions.Expression.Call(
                typeof(Queryable),
                methodName,
                new[] { elementType, key.Type },
                currentBody,
                System.Linq.Expressions.Expression.Quote(keyLambda));
        }

        return CreateResult(context, currentBody, elementType);
    }
}
