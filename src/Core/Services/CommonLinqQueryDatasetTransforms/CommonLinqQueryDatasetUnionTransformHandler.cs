/*
 * Appends a second source to the current query, using Union when Distinct is set and Concat
 * otherwise. The element type of the current query is kept.
 */
using BuildingBlocks.CommonLinq.Abstractions;
using BuildingBlocks.CommonLinq.Contracts;

namespace BuildingBlocks.CommonLinq.Core.Services.CommonLinqQueryDatasetTransforms;

public class CommonLinqQueryDatasetUnionTransformHandler : AbstractCommonLinqQueryDatasetTransformHandler
{
    public override CommonLinqQueryDatasetTransformDefinition.ValueOneofCase HandledCase => CommonLinqQueryDatasetTransformDefinition.ValueOneofCase.Union;

    public override async Task<CommonLinqQueryDatasetResult> BuildExpressionAsync(
        CommonLinqQueryDatasetTransformDefinition transformDefinition,
        CommonLinqQueryDatasetOptions commonLinqQueryDatasetOptions,
        ICommonLinqExpressionBuilderContext context,
        CommonLinqQueryDatasetResult currentExpression,
        CancellationToken cancellationToken)
    {
        var elementType = GetElementType(currentExpression);
        var union = transformDefinition.Union;

        var currentBody = currentExpression.ExpressionCurrentBody;

        // The other source is resolved with the same options and context as the current query.
        var other = await union.Source.GetSourceExpressionAsync(commonLinqQueryDatasetOptions, context, ct: cancellationToken).ConfigureAwait(false);

        // Union drops duplicates and Concat keeps them all. For example, {1,2} with {2,3} gives
        // {1,2,3} with Union and {1,2,2,3} with Concat.
        var method = union.Distinct ? nameof(Queryable.Union) : nameof(Queryable.Concat);

        // Only one type argument is given, so the other source must have the same element type, or
        // building the call throws.
        currentBody = System.Linq.Expressions.Expression.Call(
            typeof(Queryable),
            method,
            [elementType],
            currentBody,
            other.ExpressionCurrentBody);

        return CreateResult(context, currentBody, elementType);
    }
}
