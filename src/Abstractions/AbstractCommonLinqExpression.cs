namespace BuildingBlocks.CommonLinq.Abstractions;

/// <summary>
/// Common base of the protobuf messages that form one node of a serializable expression tree.
/// </summary>
public abstract class AbstractCommonLinqExpression;
