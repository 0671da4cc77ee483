using BuildingBlocks.CommonLinq.Abstractions;

namespace BuildingBlocks.CommonLinq.Contracts;

public partial class CommonLinqFieldNameOrExpression : ICommonLinqHasFieldOrExpr
{
    /// <summary>
    /// Determines whether the current value represents a field name.
    /// </summary>
    /// <returns>true if the value is a field name; false if it represents an expression; or null if no value
    /// is set.</returns>
    public bool? FieldTrueExprFalseNoneNull()
    {
        // Maps the oneof case to a three-state result. A field gives true, an expression gives
        // false, and an unset value gives null, so callers must treat null separately from false.
        return ValueCase switch
        {
            ValueOneofCase.Field => true,
            ValueOneofCase.Expr => false,
            _ => null,
        };
    }
}
