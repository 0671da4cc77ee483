namespace BuildingBlocks.CommonLinq.Contracts;

/// <summary>
/// CommonLinq JOIN 契约
/// </summary>
public sealed partial class CommonLinqQueryDatasetTransformDefinitionJoin
{
}
