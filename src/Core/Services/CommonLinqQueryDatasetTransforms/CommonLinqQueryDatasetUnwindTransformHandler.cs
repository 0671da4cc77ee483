/*
 * Flattens a nested collection of each row into the dataset, the way SelectMany does. It builds
 * the unwind expression as a lambda over the current body, retypes that lambda to return
 * IEnumerable of the inner element, and wraps the current body in Queryable.SelectMany.
 */
using BuildingBlocks.CommonLinq.Contracts;
using System.Collections;
using System.Linq.Expressions;

namespace BuildingBlocks.CommonLinq.Core.Services.CommonLinqQueryDatasetTransforms;

public class CommonLinqQueryDatasetUnwindTransformHandler : AbstractCommonLinqQueryDatasetTransformHandler
{
    public override CommonLinqQueryDatasetTransformDefinition.ValueOneofCase HandledCase => CommonLinqQueryDatasetTransformDefinition.ValueOneofCase.Unwind;

    public override async Task<CommonLinqQueryDatasetResult> BuildExpressionAsync(CommonLinqQueryDatasetTransformDefinition transformDefinition, CommonLinqQueryDatasetOptions commonLinqQueryDatasetOptions, BuildingBlocks.CommonLinq.Abstractions.ICommonLinqExpressionBuilderContext context, CommonLinqQueryDatasetResult currentExpression, CancellationToken cancellationToken)
    {
        // The row type of the current dataset becomes the source type of the SelectMany call.
        var sourceElementType = GetElementType(currentExpression);

        // unwind expression is lambda (e.g. x => x.Items, x => new { ... })
        var (memberBodyExpression, memberTypes) =
            await GetOrConvertToLambdaExpressionAsync(transformDefinition.Unwind.GetRequiredCommonLinqExpression(), context, currentExpression.ExpressionCurrentBody, convert: null, cancellationToken: cancellationToken)
            .ConfigureAwait(false);

        memberBodyExpression = memberBodyExpression ?? throw new InvalidOperationException("Failed to build member expression");


        // Get unwound element type (e.g., from List<TestObject1> get TestObject1)
        var unwindElementType = memberTypes[1].GenericTypeArguments[0];

        // Transform lambda to Func<TSource, IEnumerable<TUnwind>>
        if (memberBodyExpression is LambdaExpression lambdaMemberBodyExpression)
        {
            // Queryable.SelectMany expects Expression<Func<TSource, IEnumerable<TResult>>>, so a
            // lambda returning List<T> would not match; rebuilding it with this delegate type
            // keeps the body and parameters but declares the wider return type.
            var funcType = typeof(Func<,>).MakeGenericType(sourceElementType, typeof(IEnumerable<>).MakeGenericType(unwindElementType));

            memberBodyExpression = Expression.Lambda(funcType, lambdaMemberBodyExpression.Body, lambdaMemberBodyExpression.Parameters);
        }

        // Use SelectMany to unwind
        var unwindExpression = Expression.Call(
            typeof(Queryable),
            "SelectMany",
            [sourceElementType, unwindElementType],
            currentExpression.ExpressionCurrentBody, memberBodyExpression);

        // The result is tagged with the unwound element type rather than the source row type.
        return CreateResult(context, unwindExpression, unwindElementType);
    }
}
