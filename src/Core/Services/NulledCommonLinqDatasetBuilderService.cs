/*
 * Turns a query request into a materialized dataset. It builds an expression context from the
 * default parameters and the request's typed arguments, and lets the request's dataset options
 * build an expression from that context. It then compiles the result, gets one value for each
 * lambda parameter from the matching default-parameter factory, and invokes the delegate
 * dynamically. DefaultParameterExpressions is static, so every instance shares one parameter list,
 * and its names must match the parameters the built lambda declares.
 */
using BuildingBlocks.CommonLinq.Abstractions;
using BuildingBlocks.CommonLinq.Contracts;
using Microsoft.Extensions.Logging;
using System.Linq.Expressions;

namespace BuildingBlocks.CommonLinq.Core.Services;

public class NulledCommonLinqDatasetBuilderService(IServiceProvider sp, ILogger<NulledCommonLinqDatasetBuilderService> logger) : ICommonLinqDatasetBuilderService
{
    protected readonly IServiceProvider _sp = sp ?? throw new ArgumentNullException(nameof(sp));
    protected readonly ILogger<NulledCommonLinqDatasetBuilderService> _logger = logger ?? throw new ArgumentNullException(nameof(logger));
    /// <summary>
    /// Pairs a lambda parameter's name and type with an async factory that produces its runtime
    /// value from the service provider at invocation time.
    /// </summary>
    public record NulledCommonLinqDatasetBuilderServiceParameterExpression(string Name, Type Type, Func<IServiceProvider, Task<object>> Factory);
    /// <summary>
    /// Static and shared by all instances. It is empty by default, so the context gets no
    /// parameters, and any lambda parameter then makes BuildParametersAsync throw.
    /// </summary>
    public static IReadOnlyList<NulledCommonLinqDatasetBuilderServiceParameterExpression> DefaultParameterExpressions = [];

    protected virtual Task<ICommonLinqExpressionBuilderContext> BuildCommonLinqExpressionBuilderContextAsync(ICommonLinqQueryRequest request, CancellationToken cancellationToken = default)
    {
        var args = new Dictionary<string, ParameterExpression>();
        foreach (var parameter in DefaultParameterExpressions)
        {
            var parameterExpression = Expression.Parameter(parameter.Type, parameter.Name);
            // Dictionary.Add throws ArgumentException when two default entries share a name.
            args.Add(parameter.Name, parameterExpression);
        }

        //parse args in request to exprReq
        var argsExpression = new Dictionary<string, Expression>();
        foreach (var argRequest in request.Args)
        {
            var arg = argRequest.Value;
            var argType = Type.GetType(arg.ClrType);
            var argValue = arg.Value;
            // An argument whose type name does not resolve is kept only when it is JSON, and is
            // then typed as string; any other such argument is skipped without error.
            if (argType == null)
            {
                if (arg.IsJson)
                {
                    argType = typeof(string); //map any json to string expression
                }
                if (argType == null)
                    continue;
            }
            // If unpacking fails in either branch, the argument is left out of argsExpression
            // without an error.
            if (argRequest.Value.IsJson)
            {
                //json unpack
                if (argRequest.Value.TryUnpackJsonByType(argType, out var argJsonValue))
                    argsExpression.Add(argRequest.Key, Expression.Constant(argJsonValue, argType));
            }
            else
            {
                if (argRequest.Value.TryUnpackMessageByType(argType, out var argMessage))
                    argsExpression.Add(argRequest.Key, Expression.Constant(argMessage, argType));
            }
        }


        ICommonLinqExpressionBuilderContext context = new CommonLinqExpressionBuilderContext(_sp, args, argsExpression, null!, null!);
        return Task.FromResult(context);
    }

    public async Task<object[]> BuildParametersAsync(ICommonLinqQueryRequest request, CommonLinqQueryDatasetResult currentExpr, CancellationToken cancellationToken)
    {
        var parameters = new List<object>();
        foreach (var paramExpr in currentExpr.CurrentExpression.Parameters)
        {
            // First throws InvalidOperationException when a lambda parameter has no default entry
            // of the same name. Values are collected in the lambda's parameter order, which
            // DynamicInvoke needs.
            var param = await DefaultParameterExpressions
                     .First(p => p.Name == paramExpr.Name)
                     .Factory(_sp).ConfigureAwait(false);
            parameters.Add(param);
        }
        return parameters.ToArray();
    }
    public async Task<object> BuildAsync(ICommonLinqQueryRequest request, CancellationToken cancellationToken)
    {
        // A missing DatasetOptions is reported against the request argument, before any context is
        // built.
        var datasetOptions = request.DatasetOptions ?? throw new ArgumentNullException(nameof(request), "Dataset options are required");
        var contextExpression = await BuildCommonLinqExpressionBuilderContextAsync(request, cancellationToken).ConfigureAwait(false);
        var datasetExpression = await datasetOptions.BuildCommonLinqAsync(contextExpression, cancellationToken).ConfigureAwait(false);
        var datasetLambdaExpression = datasetExpression.Compile();
        // Parameters are produced after compilation, from the built expression's own parameter
        // list, so the factories run on every call.
        var parameters = await BuildParametersAsync(request, datasetExpression, cancellationToken).ConfigureAwait(false);
        return datasetLambdaExpression.DynamicInvoke(parameters)!;
    }
}
