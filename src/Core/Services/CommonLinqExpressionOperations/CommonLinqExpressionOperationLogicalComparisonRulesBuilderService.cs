/*
 * Builds a single binary comparison from exactly two operand rules: equal, not equal, or greater
 * or less with or without equality. The operation name is mapped to a canonical op and each
 * operand rule is built into an expression. The two expressions are then brought to one type, and
 * the matching Expression factory makes the node. Mismatched types are reconciled by direct
 * conversion first and, for nullable targets, by conversion through the underlying type.
 */
using System.Linq.Expressions;

using BuildingBlocks.CommonLinq.Abstractions;

using BuildingBlocks.CommonLinq.Contracts;

namespace BuildingBlocks.CommonLinq.Core.Services.CommonLinqExpressionOperations;

public class CommonLinqExpressionOperationLogicalComparisonRulesBuilderService
    : AbstractCommonLinqExpressionOperationRulesBuilderService
{
    /// <summary>
    /// OP_MAP yields a null or empty string for ops this builder does not handle, and that makes it
    /// decline them.
    /// </summary>
    public override bool CanBuildExpression(
            ICommonLinqExpressionBuilderContext context,
            IHasCommonLinqExpressionOperation args)
        => !string.IsNullOrEmpty(
            AbstractCommonLinqExpressionBuilderService.SupportedLogicalComparisonRuleOps.OP_MAP(args.Op));

    public override async Task<Expression> BuildExpressionAsync(
            ICommonLinqExpressionBuilderContext context,
            IHasCommonLinqExpressionOperation args,
            CancellationToken cancellationToken)
    {
        var rules = args.GetCommonLinqExpressionRules();

        // An empty list is rejected as well as null. This includes the empty list returned for an
        // operation of no recognised shape.
        if (rules == null || rules.Count == 0) throw new ArgumentException("rules can't be null");

        var exprRules = new List<Expression>();

        // Operands are built one at a time in rule order, so exprRules[0] is the left side and
        // exprRules[1] the right.
        foreach (var rule in rules.ToList())
        {
            exprRules.Add(
                await rule
                    .BuildExpressionAsync(context, cancellationToken)
                    .ConfigureAwait(false));
        }

        var mappedOp = AbstractCommonLinqExpressionBuilderService.SupportedLogicalComparisonRuleOps.OP_MAP(args.Op);

        return mappedOp switch
        {
            "EQ"  or "NE" or "GTE" or "LTE" or "GT" or "LT" => BuildBinaryComparison(mappedOp, args.Op, exprRules),
            _ => throw
                new ArgumentOutOfRangeException(
                    nameof(args), "SUPPORTED COMPARISON OP ONLY (EQ, NE, GTE, LTE, GT, LT)")
        };
    }

    private static BinaryExpression BuildBinaryComparison(
            string op,
            string originalOp,
            List<Expression> exprRules)
    {
        // Extra or missing operands fail here rather than being dropped or padded.
        if (exprRules.Count != 2)
            throw
                new ArgumentException(
                    $"Comparison '{originalOp}' requires exactly 2 operands, got {exprRules.Count}.");

        var (left, right) = AlignOperands(exprRules[0], exprRules[1], originalOp);

        // The last arm is reached only for "LT", since the caller's switch admits just the six
        // listed ops.
        return op switch
        {
            "EQ"  => Expression.Equal(left, right),
            "NE"  => Expression.NotEqual(left, right),
            "GTE" => Expression.GreaterThanOrEqual(left, right),
            "LTE" => Expression.LessThanOrEqual(left, right),
            "GT"  => Expression.GreaterThan(left, right),
            _     => Expression.LessThan(left, right)
        };
    }

    /// <summary>
    /// Aligns two operand expressions to a common type. The types have to match for
    /// <see cref="Expression.Equal(Expression, Expression)"/> and friends to build,
    /// so the right operand is converted to the left one's type first, and the left
    /// operand to the right one's type otherwise.
    /// </summary>
    private static (Expression Left, Expression Right) AlignOperands(
            Expression left,
            Expression right,
            string op)
    {
        if (left.Type == right.Type) return (left, right);

        // When both directions could succeed, the comparison is carried out in the left operand's
        // type.
        if (TryAlignOperand(right, left.Type, out var alignedRight)) return (left, alignedRight);
        if (TryAlignOperand(left, right.Type, out var alignedLeft)) return (alignedLeft, right);

        throw
                new InvalidOperationException(
                    $"Comparison '{op}': operands have incompatible types '{left.Type}' and '{right.Type}'.");
    }

    private static bool TryAlignOperand(Expression operand, Type targetType, out Expression aligned)
    {
        if (AbstractCommonLinqExpressionBuilderService.TryConvertArgument(
                    operand, targetType, out aligned, out _))
        {
            return true;
        }

        // A nullable target such as int? gets a second try: the operand is converted to int and
        // then wrapped in a Convert to int?.
        var underlying = Nullable.GetUnderlyingType(targetType);
        if (underlying is not null &&
            AbstractCommonLinqExpressionBuilderService.TryConvertArgument(
                    operand, underlying, out var underlyingExpr, out _))
        {
            aligned = Expression.Convert(underlyingExpr, targetType);
            return true;
        }

        // The out parameter must be assigned, so the unchanged operand goes back with false.
        aligned = operand;
        return false;
    }
}
