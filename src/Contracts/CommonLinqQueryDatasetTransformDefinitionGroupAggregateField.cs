/*
 * Extends the aggregate field contract with helpers that report which value case is set and test
 * the operator name without regard to case.
 */
using System;

namespace BuildingBlocks.CommonLinq.Contracts;

/// <summary>
/// CommonLinq 聚合字段契约（GroupAggregate 使用）
/// </summary>
public sealed partial class CommonLinqQueryDatasetTransformDefinitionGroupAggregateField : BuildingBlocks.CommonLinq.Abstractions.ICommonLinqHasFieldOrExpr
{
    /// <summary>
    /// Returns true when the value case is Field, false when another case is set, and null when
    /// none is set.
    /// </summary>
    public bool? FieldTrueExprFalseNoneNull()
    {
        if (ValueCase != ValueOneofCase.None)
        {
            return ValueCase == ValueOneofCase.Field;
        }

        return null;
    }

    /// <summary>
    /// The comparison ignores case, so an Op of "COUNT" or "Count" also matches.
    /// </summary>
    public bool IsQueryAggregateOpCount()
        => Op.Equals("count", StringComparison.OrdinalIgnoreCase);

    public bool IsQueryAggregateOpSum()
        => Op.Equals("sum", StringComparison.OrdinalIgnoreCase);

    public bool IsQueryAggregateOpAvg()
        => Op.Equals("avg", StringComparison.OrdinalIgnoreCase);

    public bool IsQueryAggregateOpMax()
        => Op.Equals("max", StringComparison.OrdinalIgnoreCase);

    public bool IsQueryAggregateOpMin()
        => Op.Equals("min", StringComparison.OrdinalIgnoreCase);
}
