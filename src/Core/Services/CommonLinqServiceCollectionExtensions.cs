/*
 * Registers every expression builder family, the nine dataset transform handlers, a fallback
 * logger and the dataset builder as singletons on one IServiceCollection, and returns it for
 * chaining. Several implementations share each builder or handler interface. A consumer that takes
 * an IEnumerable of that interface receives them in the order listed here, so reordering lines
 * within a family changes which service is asked first. Ordinary AddSingleton is used, so calling
 * this method twice registers every family twice.
 */
using BuildingBlocks.CommonLinq.Abstractions;
using BuildingBlocks.CommonLinq.Core.Services.CommonLinqConditionalExpressions;
using BuildingBlocks.CommonLinq.Core.Services.CommonLinqExpressionOperations;
using BuildingBlocks.CommonLinq.Core.Services.CommonLinqFunctionCallExpressions;
using BuildingBlocks.CommonLinq.Core.Services.CommonLinqInitObjectExpressions;
using BuildingBlocks.CommonLinq.Core.Services.CommonLinqLambdaExpressions;
using BuildingBlocks.CommonLinq.Core.Services.CommonLinqMethodCallExpressions;
using BuildingBlocks.CommonLinq.Core.Services.CommonLinqQueryDatasetTransforms;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace BuildingBlocks.CommonLinq.Core.Services;

public static class CommonLinqServiceCollectionExtensions
{
    /// <summary>
    /// Registers every built-in builder service, the transform handlers and the dataset builder.
    /// Services of one family are asked in registration order, so Math comes before Decimal for
    /// the names both claim (ROUND, FLOOR, CEILING, TRUNCATE). A logger is added only when the
    /// caller has none.
    /// </summary>
    public static IServiceCollection AddCommonLinqExpression(this IServiceCollection services)
    {
        // The five operation rule builders form one sequence under a single interface. Resolving
        // that interface alone, rather than as an enumerable, yields only the last one registered,
        // the coalesce builder.
        services.AddSingleton<ICommonLinqExpressionOperationRulesBuilder, CommonLinqExpressionOperationArithmeticRulesBuilderService>();
        services.AddSingleton<ICommonLinqExpressionOperationRulesBuilder, CommonLinqExpressionOperationLogicalRulesBuilderService>();
        services.AddSingleton<ICommonLinqExpressionOperationRulesBuilder, CommonLinqExpressionOperationLogicalComparisonRulesBuilderService>();
        services.AddSingleton<ICommonLinqExpressionOperationRulesBuilder, CommonLinqExpressionOperationLogicalInComparisonRulesBuilderService>();
        services.AddSingleton<ICommonLinqExpressionOperationRulesBuilder, CommonLinqExpressionOperationCoalesceRulesBuilderService>();
        // The conditional builder, and further down the lambda and init-object builders, have one
        // implementation each, so they can be resolved directly.
        services.AddSingleton<ICommonLinqConditionalExpressionRuleBuilderService, CommonLinqConditionalExpressionBuilderService>();
        services.AddSingleton<ICommonLinqFunctionCallExpressionBuilderService, CommonLinqFunctionCallExpressionMathBuilderService>();
        services.AddSingleton<ICommonLinqFunctionCallExpressionBuilderService, CommonLinqFunctionCallExpressionDecimalBuilderService>();
        services.AddSingleton<ICommonLinqFunctionCallExpressionBuilderService, CommonLinqFunctionCallExpressionStringBuilderService>();
        services.AddSingleton<ICommonLinqFunctionCallExpressionBuilderService, CommonLinqFunctionCallExpressionDateTimeBuilderService>();
        // Six method-call builders share this interface; one appended at the end of this group is
        // asked after all of them.
        services.AddSingleton<ICommonLinqMethodCallExpressionBuilderService, CommonLinqMethodCallWhereExpressionBuilderService>();
        services.AddSingleton<ICommonLinqMethodCallExpressionBuilderService, CommonLinqMethodCallSelectExpressionBuilderService>();
        services.AddSingleton<ICommonLinqMethodCallExpressionBuilderService, CommonLinqMethodCallAnyExpressionBuilderService>();
        services.AddSingleton<ICommonLinqMethodCallExpressionBuilderService, CommonLinqMethodCallFirstLastExpressionBuilderService>();
        services.AddSingleton<ICommonLinqMethodCallExpressionBuilderService, CommonLinqMethodCallAggExpressionBuilderService>();
        services.AddSingleton<ICommonLinqMethodCallExpressionBuilderService, CommonLinqMethodCallAggSQLExpressionBuilderService>();
        services.AddSingleton<ICommonLinqLambdaExpressionBuilderService, CommonLinqLambdaExpressionBuilderService>();
        services.AddSingleton<ICommonLinqInitObjectExpressionBuilderService, CommonLinqInitObjectExpressionBuilderService>();

        // Nine transform handlers. As singletons, one instance of each serves every request the
        // provider handles, so a handler cannot keep per-request state in fields.
        services.AddSingleton<ICommonLinqQueryDatasetTransformHandler, CommonLinqQueryDatasetFilterTransformHandler>();
        services.AddSingleton<ICommonLinqQueryDatasetTransformHandler, CommonLinqQueryDatasetSortTransformHandler>();
        services.AddSingleton<ICommonLinqQueryDatasetTransformHandler, CommonLinqQueryDatasetProjectTransformHandler>();
        services.AddSingleton<ICommonLinqQueryDatasetTransformHandler, CommonLinqQueryDatasetGroupTransformHandler>();
        services.AddSingleton<ICommonLinqQueryDatasetTransformHandler, CommonLinqQueryDatasetJoinTransformHandler>();
        services.AddSingleton<ICommonLinqQueryDatasetTransformHandler, CommonLinqQueryDatasetPageTransformHandler>();
        services.AddSingleton<ICommonLinqQueryDatasetTransformHandler, CommonLinqQueryDatasetDistinctTransformHandler>();
        services.AddSingleton<ICommonLinqQueryDatasetTransformHandler, CommonLinqQueryDatasetUnionTransformHandler>();
        services.AddSingleton<ICommonLinqQueryDatasetTransformHandler, CommonLinqQueryDatasetUnwindTransformHandler>();

        // TryAdd with an open generic leaves any existing ILogger<> mapping in place and otherwise
        // maps every ILogger<T> to NullLogger<T>. It only sees what is already registered.
        // AddLogging, which also uses TryAdd for ILogger<>, must run before this call, or the null
        // logger stays in effect.
        services.TryAdd(ServiceDescriptor.Singleton(typeof(ILogger<>), typeof(NullLogger<>)));
        // The dataset builder is a singleton too, so any services it takes in its constructor are
        // held for the life of the provider.
        services.AddSingleton<ICommonLinqDatasetBuilderService, NulledCommonLinqDatasetBuilderService>();
        return services;
    }
}
