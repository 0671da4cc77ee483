/*
 * Adds Skip and then Take calls to the current query from the page definition, leaving the element
 * type unchanged. Each step is added only when its value passes a check.
 */
using BuildingBlocks.CommonLinq.Abstractions;
using BuildingBlocks.CommonLinq.Contracts;

namespace BuildingBlocks.CommonLinq.Core.Services.CommonLinqQueryDatasetTransforms;

public class CommonLinqQueryDatasetPageTransformHandler : AbstractCommonLinqQueryDatasetTransformHandler
{
    public override CommonLinqQueryDatasetTransformDefinition.ValueOneofCase HandledCase => CommonLinqQueryDatasetTransformDefinition.ValueOneofCase.Page;

    public override Task<CommonLinqQueryDatasetResult> BuildExpressionAsync(
        CommonLinqQueryDatasetTransformDefinition transformDefinition,
        CommonLinqQueryDatasetOptions commonLinqQueryDatasetOptions,
        ICommonLinqExpressionBuilderContext context,
        CommonLinqQueryDatasetResult currentExpression,
        CancellationToken cancellationToken)
    {
        var elementType = GetElementType(currentExpression);
        var page = transformDefinition.Page;
        var body = currentExpression.ExpressionCurrentBody;

        // Only a positive Skip is applied. Null, zero or negative values add no call.
        if (page.Skip is > 0)
        {
            body = System.Linq.Expressions.Expression.Call(
                typeof(System.Linq.Queryable),
                nameof(System.Linq.Queryable.Skip),
                [elementType],
                body,
                System.Linq.Expressions.Expression.Constant(page.Skip.Value));
        }

        // Take runs after Skip, so Skip 20 and Take 10 return items 21 to 30. A Take of zero is
        // applied and yields an empty result, while null or negative values add no call.
        if (page.Take is >= 0)
        {
            body = System.Linq.Expressions.Expression.Call(
                typeof(System.Linq.Queryable),
                nameof(System.Linq.Queryable.Take),
                [elementType],
                body,
                System.Linq.Expressions.Expression.Constant(page.Take.Value));
        }

        // Nothing is awaited, so the result is wrapped in a completed task.
        return Task.FromResult(CreateResult(context, body, elementType));
    }
}
