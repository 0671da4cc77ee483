using BuildingBlocks.CommonLinq.Contracts;
using Google.Protobuf.Collections;

namespace BuildingBlocks.CommonLinq.Abstractions;

public interface ICommonLinqQueryRequest
{
    CommonLinqQueryDatasetOptions DatasetOptions { get; }
    MapField<string, CommonLinqWrappedAny> Args { get; }
}

/// <summary>
/// Builds and runs the output dataset of a request.
/// </summary>
public interface ICommonLinqDatasetBuilderService
{
    Task<object> BuildAsync(ICommonLinqQueryRequest request, CancellationToken cancellationToken);
}

/// <summary>
/// Appends one transform step to the query built so far (see
/// CommonLinqQueryDatasetTransformDefinition.BuildExpressionAsync).
/// </summary>
public interface ICommonLinqQueryDatasetTransformHandler
{
    bool CanHandle(CommonLinqQueryDatasetTransformDefinition transformDefinition);

    Task<CommonLinqQueryDatasetResult> BuildExpressionAsync(
        CommonLinqQueryDatasetTransformDefinition transformDefinition,
        CommonLinqQueryDatasetOptions commonLinqQueryDatasetOptions,
        ICommonLinqExpressionBuilderContext context,
        CommonLinqQueryDatasetResult currentExpression,
        CancellationToken cancellationToken);
}
