/*
 * Base class for handlers that each turn one kind of dataset transform definition into a new query
 * expression body stacked on the current one. Each handler names the oneof case it serves, and
 * CanHandle matches a definition on that case. A subclass reads the element type from the current
 * body, wraps a Queryable call around that body, and passes the new body to CreateResult.
 * GetOrConvertToLambdaExpressionAsync turns a CommonLinqExpression into a lambda over the element
 * type. While the inner expression is built, it keeps a parameter scope open on the context.
 */
using BuildingBlocks.CommonLinq.Abstractions;
using BuildingBlocks.CommonLinq.Contracts;

using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace BuildingBlocks.CommonLinq.Core.Services.CommonLinqQueryDatasetTransforms;

public abstract class AbstractCommonLinqQueryDatasetTransformHandler : ICommonLinqQueryDatasetTransformHandler
{
    /// <summary>
    /// CanHandle compares a definition's ValueCase against this value, so each subclass serves
    /// exactly one transform kind.
    /// </summary>
    public abstract CommonLinqQueryDatasetTransformDefinition.ValueOneofCase HandledCase { get; }

    public abstract Task<CommonLinqQueryDatasetResult> BuildExpressionAsync(
        CommonLinqQueryDatasetTransformDefinition transformDefinition,
        CommonLinqQueryDatasetOptions commonLinqQueryDatasetOptions,
        ICommonLinqExpressionBuilderContext context,
        CommonLinqQueryDatasetResult currentExpression,
        CancellationToken cancellationToken);

    public virtual bool CanHandle(CommonLinqQueryDatasetTransformDefinition transformDefinition)
    {
        return transformDefinition.ValueCase == HandledCase;
    }

    /// <summary>
    /// The body's type must be generic with the element type as its first argument, for example
    /// IQueryable&lt;Order&gt; gives Order; a non-generic type throws IndexOutOfRangeException.
    /// </summary>
    protected static Type GetElementType(CommonLinqQueryDatasetResult currentExpression)
    {
        return currentExpression.ExpressionCurrentBody.Type.GetGenericArguments()[0];
    }

    /// <summary>
    /// CurrentExpression is a lambda over every parameter the context has used so far, not only the
    /// element parameter, so the whole pipeline can be compiled with its sources bound.
    /// </summary>
    protected static CommonLinqQueryDatasetResult CreateResult(ICommonLinqExpressionBuilderContext context, Expression currentBody, Type elementType)
    {
        return new CommonLinqQueryDatasetResult
        {
            CurrentExpression = Expression.Lambda(currentBody, context.UsedParametersExpression),
            ElementType = elementType,
            ExpressionCurrentBody = currentBody,
        };
    }

    /// <summary>
    /// Three routes lead to a lambda: an explicit lambda expression, a custom rule that already
    /// yields a lambda, or a fallback that wraps any other expression over a fresh element
    /// parameter. The optional convert maps the result type to a target type, for example int to
    /// long.
    /// </summary>
    protected static async Task<(Expression? lambda, Type[] lambdaTypeArgs)> GetOrConvertToLambdaExpressionAsync(CommonLinqExpression commonLinqExpr, ICommonLinqExpressionBuilderContext context, Expression currentBody, Func<Type, Type>? convert = default, CancellationToken cancellationToken = default)
    {
        Expression? lambdaExpression = default;
        Type[] lambdaTypeArgs = [];
        ParameterExpression? wrappedParameter = default;
        switch (commonLinqExpr.ValueCase)
        {
            case CommonLinqExpression.ValueOneofCase.ExprLambda:
                foreach (var commonLinqParam in commonLinqExpr.ExprLambda.Params)
                {
                    // The first parameter name that the context does not resolve as a source
                    // becomes the element parameter; names that are sources stay bound to them,
                    // and the break means only one parameter is created.
                    if (!context.TryGetSource(commonLinqParam, out var _))
                    {
                        wrappedParameter = Expression.Parameter(currentBody.Type.GetGenericArguments()[0], commonLinqParam);
                        break;
                    }
                }
                LambdaExpression lambda;
                if (wrappedParameter != null)
                {
                    // Disposing the scope at the end of the block limits the pushed parameter to
                    // the building of this one lambda.
                    using var parameterScope = context.PushParameter(wrappedParameter);
                    lambda = (LambdaExpression)await commonLinqExpr.BuildExpressionAsync(context, cancellationToken).ConfigureAwait(false);
                }
                else
                {
                    lambda = (LambdaExpression)await commonLinqExpr.BuildExpressionAsync(context, cancellationToken).ConfigureAwait(false);
                }
                
                if (convert is not null)
                {
                    var convertType = convert.Invoke(lambda.ReturnType);
                    // A Convert node is added only when the target type differs, so an identity
                    // mapping leaves the lambda untouched.
                    if (convertType != lambda.ReturnType)
                    {
                        var expr = Expression.Convert(lambda.Body, convertType);
                        lambda = Expression.Lambda(expr, lambda.Parameters);
                    }
                }
                lambdaTypeArgs = [lambda.Type, lambda.ReturnType];
                lambdaExpression = lambda;
                break;
            // A null result, a result of another shape, or a thrown exception leaves
            // lambdaExpression null, so the fallback below builds the expression again as a plain
            // body.
            case CommonLinqExpression.ValueOneofCase.ExprCustomRule:
                try
                {
                    var resultExpr = await commonLinqExpr.BuildExpressionAsync(context, cancellationToken).ConfigureAwait(false);
                    if (resultExpr is not null)
                    {
                        if (resultExpr is LambdaExpression lambdaExp)
                        {
                            lambdaExpression = lambdaExp;
                            lambdaTypeArgs = [lambdaExp.Type, lambdaExp.ReturnType];
                        }
                        else if (resultExpr.Type.IsGenericType && resultExpr.Type.GetGenericTypeDefinition() == typeof(Expression<>))
                        {
                            var funcType = resultExpr.Type.GenericTypeArguments[0];
                            // A wrapped delegate type counts only if it is generic and its name
                            // starts with "Func". Its generic arguments then serve as the type
                            // arguments, for example Func<Order,bool> gives [Order, bool].
                            if (funcType.IsGenericType && funcType.Name.StartsWith("Func"))
                            {
                                lambdaTypeArgs = funcType.GenericTypeArguments;
                                lambdaExpression = resultExpr;
                            }
                        }
                    }
                    break;
                }
                catch
                {
                    break;
                }
        }

        // In the fallback, a field reference such as x.Price is built under a parameter "x" and
        // becomes x => x.Price, with type arguments [Order, decimal].
        if (lambdaExpression is null)
        {
            wrappedParameter = Expression.Parameter(currentBody.Type.GetGenericArguments()[0], "x");
            using (context.PushParameter(wrappedParameter))
            {
                var resultExpr = await commonLinqExpr.BuildExpressionAsync(context, cancellationToken).ConfigureAwait(false);
                if (convert is not null)
                {
                    var convertType = convert.Invoke(resultExpr.Type);
                    if (convertType != resultExpr.Type)
                    {
                        resultExpr = Expression.Convert(resultExpr, convertType);
                    }
                }
                lambdaTypeArgs = [currentBody.Type.GetGenericArguments()[0], resultExpr.Type];
                lambdaExpression = Expression.Lambda(resultExpr, wrappedParameter);
            }
        }

        return (lambdaExpression, lambdaTypeArgs);
    }
}
