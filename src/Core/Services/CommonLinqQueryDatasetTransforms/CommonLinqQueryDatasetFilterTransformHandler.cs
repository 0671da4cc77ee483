/*
 * Applies a filter definition as a Queryable.Where call on the current body. The predicate comes
 * from the base class helper without any type conversion, and a missing predicate raises an
 * exception. The element type is carried over unchanged.
 */
using BuildingBlocks.CommonLinq.Abstractions;
using BuildingBlocks.CommonLinq.Contracts;

using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace BuildingBlocks.CommonLinq.Core.Services.CommonLinqQueryDatasetTransforms;

public class CommonLinqQueryDatasetFilterTransformHandler : AbstractCommonLinqQueryDatasetTransformHandler
{
    public override CommonLinqQueryDatasetTransformDefinition.ValueOneofCase HandledCase => CommonLinqQueryDatasetTransformDefinition.ValueOneofCase.Filter;

    public override async Task<CommonLinqQueryDatasetResult> BuildExpressionAsync(
        CommonLinqQueryDatasetTransformDefinition transformDefinition,
        CommonLinqQueryDatasetOptions commonLinqQueryDatasetOptions,
        ICommonLinqExpressionBuilderContext context,
        CommonLinqQueryDatasetResult currentExpression,
        CancellationToken cancellationToken)
    {
        var elementType = GetElementType(currentExpression);
        // No convert function is passed, so the predicate keeps whatever return type the built
        // expression has, and Where must accept it.
        var (predicate, _) = await GetOrConvertToLambdaExpressionAsync(transformDefinition.Filter, context, currentExpression.ExpressionCurrentBody, default, cancellationToken).ConfigureAwait(false);
        if (predicate is null)
        {
            throw new InvalidOperationException("Failed to build member expression");
        }
        var callExpression = Expression.Call(
            typeof(Queryable),
            "Where",
            [elementType],
            currentExpression.ExpressionCurrentBody,
            predicate);

        // Where does not change the element type, so the incoming ElementType is passed through as
        // it is.
        return CreateResult(context, callExpression, currentExpression.ElementType);
    }
}
