/*
 * Combines built operand expressions with a logical operator. Each operand rule is built in order.
 * The list is then folded left to right with the matching Expression factory, and the fold is
 * negated for NAND, NOR and XNOR. NOT takes exactly one operand.
 */
using System.Linq.Expressions;

using BuildingBlocks.CommonLinq.Abstractions;

using BuildingBlocks.CommonLinq.Contracts;

namespace BuildingBlocks.CommonLinq.Core.Services.CommonLinqExpressionOperations;

public class CommonLinqExpressionOperationLogicalRulesBuilderService
    : AbstractCommonLinqExpressionOperationRulesBuilderService
{
    /// <summary>
    /// A null or empty OP_MAP result makes this builder decline the op.
    /// </summary>
    public override bool CanBuildExpression(
            ICommonLinqExpressionBuilderContext context,
            IHasCommonLinqExpressionOperation args)
        => !string.IsNullOrEmpty(
            AbstractCommonLinqExpressionBuilderService.SupportedLogicalRuleOps.OP_MAP(args.Op));

    public override async Task<Expression> BuildExpressionAsync(
            ICommonLinqExpressionBuilderContext context,
            IHasCommonLinqExpressionOperation args,
            CancellationToken cancellationToken)
    {
        var rules = args.GetCommonLinqExpressionRules();

        // An empty list fails here too, so exprRules[0] always exists as the fold's seed below.
        if (rules == null || rules.Count == 0) throw new ArgumentException("rules can't be null");

        var exprRules = new List<Expression>();

        foreach (var rule in rules.ToList())
        {
            exprRules.Add(
                await rule
                    .BuildExpressionAsync(context, cancellationToken)
                    .ConfigureAwait(false));
        }

        var mappedOp = AbstractCommonLinqExpressionBuilderService.SupportedLogicalRuleOps.OP_MAP(args.Op);

        // Folding [a, b, c] with AND gives (a && b) && c through short-circuit AndAlso. A single
        // operand comes back as is, because Skip(1) leaves nothing to fold. Chained ExclusiveOr is
        // true when an odd number of operands are true, so true ^ true ^ true is true. The when
        // guard sends any other count of NOT operands to the throwing arm. The final arm covers
        // only mapped ops outside this list.
        return
            mappedOp switch
            {
                "AND"  => exprRules.Skip(1).Aggregate(exprRules[0], Expression.AndAlso),
                "OR"   => exprRules.Skip(1).Aggregate(exprRules[0], Expression.OrElse),
                "NAND" => Expression.Not(exprRules.Skip(1).Aggregate(exprRules[0], Expression.AndAlso)),
                "NOR"  => Expression.Not(exprRules.Skip(1).Aggregate(exprRules[0], Expression.OrElse)),
                "XOR"  => exprRules.Skip(1).Aggregate(exprRules[0], Expression.ExclusiveOr),
                "XNOR" => Expression.Not(exprRules.Skip(1).Aggregate(exprRules[0], Expression.ExclusiveOr)),
                "NOT" when exprRules.Count == 1 => Expression.Not(exprRules[0]),
                "NOT" => throw
                        new ArgumentOutOfRangeException(
                                nameof(args), "exprRules Logical NOT must have exactly one rule."),
                _ => throw new NotSupportedException($"Logical operator '{mappedOp}' is not supported.")
            };
    }
}
