/*
 * Reads the operand rules off an operation message by matching it against interfaces for a rule
 * set, a single rule, a left/right pair, and fixed counts of two to seven rules. Fixed-count
 * shapes come back as new RepeatedField lists in field order.
 */
using BuildingBlocks.CommonLinq.Abstractions;

using BuildingBlocks.CommonLinq.Contracts;

namespace BuildingBlocks.CommonLinq.Core.Services.CommonLinqExpressionOperations;

internal static class CommonLinqExpressionOperationsExtensions
{
    public static Google.Protobuf.Collections.RepeatedField<CommonLinqExpression> GetCommonLinqExpressionRules(
            this IHasCommonLinqExpressionOperation expressionOperation)
    {
        // Arms are tested top to bottom, so a message matching several interfaces uses the first.
        // One matching none yields an empty list, which the builders reject.
        return
            expressionOperation switch
            {
                IHasCommonLinqExpressionRuleSet set    => set.Rules,
                IHasCommonLinqExpressionRule rule      => [rule.Rule],
                IHasCommonLinqLeftRightRules pair      => [pair.Left, pair.Right],
                IHasCommonLinqExpressionRules2 arg     => [arg.Rule1, arg.Rule2],
                IHasCommonLinqExpressionRules3 arg     => [arg.Rule1, arg.Rule2, arg.Rule3],
                IHasCommonLinqExpressionRules4 arg     => [arg.Rule1, arg.Rule2, arg.Rule3, arg.Rule4],
                IHasCommonLinqExpressionRules5 arg     => [arg.Rule1, arg.Rule2, arg.Rule3, arg.Rule4, arg.Rule5],
                IHasCommonLinqExpressionRules6 arg     => [arg.Rule1, arg.Rule2, arg.Rule3, arg.Rule4, arg.Rule5, arg.Rule6],
                IHasCommonLinqExpressionRules7 arg     => [arg.Rule1, arg.Rule2, arg.Rule3, arg.Rule4, arg.Rule5, arg.Rule6, arg.Rule7],
                _                                      => []
            };
    }
}
