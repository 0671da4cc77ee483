/*
 * Turns an ordered list of when/then branches plus a default into one nested conditional
 * expression that is evaluated like an if / else-if chain. Each branch's When and Then, and the
 * default, are built by their own BuildExpressionAsync with the shared context, one after another.
 */
using System.Linq.Expressions;

using BuildingBlocks.CommonLinq.Abstractions;

namespace BuildingBlocks.CommonLinq.Core.Services.CommonLinqConditionalExpressions;

public abstract class AbstractCommonLinqConditionalExpressionBuilderService
    : AbstractCommonLinqExpressionBuilderService<IHasCommonLinqConditionalExpression>,
      ICommonLinqConditionalExpressionRuleBuilderService;

public class CommonLinqConditionalExpressionBuilderService : AbstractCommonLinqConditionalExpressionBuilderService
{
    /// <summary>
    /// Accepts every conditional argument, so this builder never declines one.
    /// </summary>
    public override bool CanBuildExpression(
            ICommonLinqExpressionBuilderContext context,
            IHasCommonLinqConditionalExpression args)
        => true;

    public override async Task<Expression> BuildExpressionAsync(
            ICommonLinqExpressionBuilderContext context,
            IHasCommonLinqConditionalExpression args,
            CancellationToken cancellationToken)
    {
        var branches = args.Branches;
        var defaultBranch = args.DefaultBranch;

        // With no branches, the result is just the default branch's expression.
        var last = branches.Count > 0 ? branches.Last() : null;
        if (last == null)
        {
            return await defaultBranch.BuildExpressionAsync(context, cancellationToken).ConfigureAwait(false);
        }

        // Nesting starts from the last branch, which wraps the default. Expression.Condition
        // throws unless each When is bool and the Then and else types match.
        var expr = Expression.Condition(
                await last.When.BuildExpressionAsync(context, cancellationToken).ConfigureAwait(false),
                await last.Then.BuildExpressionAsync(context, cancellationToken).ConfigureAwait(false),
                await defaultBranch.BuildExpressionAsync(context, cancellationToken).ConfigureAwait(false));

        // Walking backwards leaves the first branch outermost, so it is tested first. With
        // branches A, B and default D, the result is A ? a : (B ? b : D).
        for (var i = branches.Count - 2; i >= 0; i--)
        {
            expr = Expression.Condition(
                    await branches[i].When.BuildExpressionAsync(context, cancellationToken).ConfigureAwait(false),
                    await branches[i].Then.BuildExpressionAsync(context, cancellationToken).ConfigureAwait(false),
                    expr);
        }

        return expr;
    }
}
