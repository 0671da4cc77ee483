/*
 * Combines the built expressions of an operation node's child rules with the null-coalescing
 * operator. CanBuildExpression accepts any Op that SupportedCoalesceRuleOps.OP_MAP maps to a
 * non-empty value. BuildExpressionAsync builds only for the "??" mapping and throws
 * ArgumentOutOfRangeException for any other.
 */
using BuildingBlocks.CommonLinq.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace BuildingBlocks.CommonLinq.Core.Services.CommonLinqExpressionOperations
{
	public class CommonLinqExpressionOperationCoalesceRulesBuilderService : AbstractCommonLinqExpressionOperationRulesBuilderService
	{
		public override bool CanBuildExpression(
			ICommonLinqExpressionBuilderContext context,
			IHasCommonLinqExpressionOperation args)
		{
			return string.IsNullOrEmpty(SupportedCoalesceRuleOps.OP_MAP(args.Op)) == false;
		}

		public override async Task<Expression> BuildExpressionAsync(
			ICommonLinqExpressionBuilderContext context,
			IHasCommonLinqExpressionOperation args,
			CancellationToken cancellationToken)
		{
			var rules = args.GetCommonLinqExpressionRules();

			if (rules is null || rules.Count==0)
			{
				throw new ArgumentException("rules can't be null");
			}

			List<Expression> exprRules = [];

			foreach (var rule in rules)
			{
				exprRules.Add(await rule.BuildExpressionAsync(context, cancellationToken).ConfigureAwait(false));
			}

			if (SupportedCoalesceRuleOps.OP_MAP(args.Op) == "??" )
			{
				// This is a left fold: [a, b, c] becomes (a ?? b) ?? c, and a single rule comes
				// back unchanged. Expression.Coalesce throws when a left operand is a non-nullable
				// value type.
				return exprRules.Skip(1).Aggregate(exprRules[0],Expression.Coalesce);
			}

			throw new ArgumentOutOfRangeException(nameof(args),"SUPPORTED OP ONLY Coalesce (??)");
		}
	}
}
