/*
 * Declares the builder that turns one leaf of a serialized expression into a LINQ expression. The
 * asynchronous members resolve text or a custom rule against the build context, which supplies
 * parameters, constants and services. The synchronous members take no context and turn a value
 * into an expression.
 */
using System.Linq.Expressions;

namespace BuildingBlocks.CommonLinq.Abstractions;

/// <summary>
/// Turns the string and constant cases of a CommonLinqExpression into expressions.
/// </summary>
public interface ICommonLinqExpressionBuilder
{
    Task<Expression> BuildExprParamAsync(string expr, ICommonLinqExpressionBuilderContext context, CancellationToken cancellationToken);
    Task<Expression> BuildExprFormulaAsync(string formula, ICommonLinqExpressionBuilderContext context, CancellationToken cancellationToken);
    Task<Expression> BuildExprPredicateAsync(string predicate, ICommonLinqExpressionBuilderContext context, CancellationToken cancellationToken);
    Task<Expression> BuildExpressionRuleAsync(ICommonLinqExpressionBuilderContext context, IHasCommonLinqExpressionCustomRule rule, CancellationToken cancellationToken);
    /// <summary>
    /// The notnull constraint makes the compiler warn when T is given as a nullable type.
    /// </summary>
    Expression BuildExprTyped<T>(T expr) where T : notnull;
    Expression BuildExprDecimal(string expr);
    Expression BuildExprChar(string expr);
    Expression BuildExprDatetime(string expr);
    Expression BuildExprDatetimeoffset(string expr);
    Expression BuildExprTimespan(string expr);
    Expression BuildExprGuid(string expr);
    /// <summary>
    /// Each Value variant takes a nullable string, while the member of the same name without the
    /// suffix takes a non-nullable one.
    /// </summary>
    Expression BuildExprDecimalValue(string? expr);
    Expression BuildExprCharValue(string? expr);
    Expression BuildExprDatetimeValue(string? expr);
    Expression BuildExprDatetimeoffsetValue(string? expr);
    Expression BuildExprTimespanValue(string? expr);
    Expression BuildExprGuidValue(string? expr);
}
