/*
 * Turns the projection definition into a selector lambda through the shared lambda builder. It
 * then wraps the current query in Queryable.Select, and the lambda's second type argument becomes
 * the new element type.
 */
using BuildingBlocks.CommonLinq.Abstractions;
using BuildingBlocks.CommonLinq.Contracts;

namespace BuildingBlocks.CommonLinq.Core.Services.CommonLinqQueryDatasetTransforms;

public class CommonLinqQueryDatasetProjectTransformHandler : AbstractCommonLinqQueryDatasetTransformHandler
{
    public override CommonLinqQueryDatasetTransformDefinition.ValueOneofCase HandledCase => CommonLinqQueryDatasetTransformDefinition.ValueOneofCase.Project;

    public override async Task<CommonLinqQueryDatasetResult> BuildExpressionAsync(
        CommonLinqQueryDatasetTransformDefinition transformDefinition,
        CommonLinqQueryDatasetOptions commonLinqQueryDatasetOptions,
        ICommonLinqExpressionBuilderContext context,
        CommonLinqQueryDatasetResult currentExpression,
        CancellationToken cancellationToken)
    {
        var elementType = GetElementType(currentExpression);
        var projection = transformDefinition.Project;

        // The projection is wrapped as an object-initializer expression, and the current body is
        // passed along so the builder can work from the source query.
        var buildProjection = await GetOrConvertToLambdaExpressionAsync(
            new CommonLinqExpression { ExprInitObj = projection },
            context,
            currentExpression.ExpressionCurrentBody,
            cancellationToken: cancellationToken).ConfigureAwait(false);

        // A projection that yields no lambda stops the pipeline here with an exception.
        var selector = buildProjection.lambda
            ?? throw new InvalidOperationException("Failed to build member expression");

        // This type is used as TResult for Select. Select expects Func<TSource, TResult>, so
        // building the call throws if it does not match the selector's return type.
        var resultType = buildProjection.lambdaTypeArgs[1];

        var selectCall = System.Linq.Expressions.Expression.Call(
            typeof(System.Linq.Queryable),
            nameof(System.Linq.Queryable.Select),
            [elementType, resultType],
            currentExpression.ExpressionCurrentBody,
            System.Linq.Expressions.Expression.Quote(selector));

        return CreateResult(context, selectCall, resultType);
    }
}
