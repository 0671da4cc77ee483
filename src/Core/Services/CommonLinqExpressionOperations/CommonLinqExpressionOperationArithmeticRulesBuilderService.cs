/*
 * Builds an arithmetic expression tree from an operation node's child rules. CanBuildExpression
 * accepts an Op that SupportedArithmeticRuleOps.OP_MAP maps to a non-empty operator.
 * BuildExpressionAsync builds each child in order and returns a lone child unchanged. With more
 * children, it runs numeric children through PrepareFormMath and folds them with that operator.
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
	public class CommonLinqExpressionOperationArithmeticRulesBuilderService : AbstractCommonLinqExpressionOperationRulesBuilderService
	{
		public override bool CanBuildExpression(
			ICommonLinqExpressionBuilderContext context,
			IHasCommonLinqExpressionOperation args)
		{
			return string.IsNullOrEmpty(SupportedArithmeticRuleOps.OP_MAP(args.Op)) == false;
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
				// Each child is awaited one at a time, which keeps the rule order that the
				// left-to-right folds below rely on.
				exprRules.Add(await rule.BuildExpressionAsync(context, cancellationToken).ConfigureAwait(false));
			}

			string op = SupportedArithmeticRuleOps.OP_MAP(args.Op)!;

			if (rules.Count == 1)
			{
				return exprRules.First();
			}

			// With two or more children, every child type must be in NumberTypes; otherwise the
			// method ends in NotImplementedException.
			if (exprRules.All(e => SupportedArithmeticRuleOps.NumberTypes.Contains(e.Type)))
			{
				(exprRules, var zero) = PrepareFormMath(exprRules, context.RestrictTargetOutputType);

				// PrepareFormMath gets RestrictTargetOutputType, replaces the list, and supplies
				// zero, the constant that division compares against and returns.
				Expression first = exprRules.First();
				// Operators fold left to right, so "-" over [10, 3, 2] gives (10 - 3) - 2 = 5; +,
				// * and - use checked arithmetic and throw on overflow. Expression.Power takes only
				// double, so "^" runs in double (double? for nullable operands) and converts back.
				Type powerType = Nullable.GetUnderlyingType(first.Type) is null ? typeof(double) : typeof(double?);
				// For "/", any zero divisor makes the result zero: [12, 3, 2] tests 3 == 0 | 2 ==
				// 0, both are false, and it gives (12 / 3) / 2 = 2, while [10, 0] gives zero. An
				// op that the map accepts but the switch lacks throws NotImplementedException.
				return op switch
				{
					"+" => exprRules.Skip(1).Aggregate(first, Expression.AddChecked),
					"*" => exprRules.Skip(1).Aggregate(first, Expression.MultiplyChecked),
					"-" => exprRules.Skip(1).Aggregate(first, Expression.SubtractChecked),
					"^" => Expression.Convert(exprRules.Skip(1).Aggregate((Expression)Expression.Convert(first, powerType),
						(power, exponent) => Expression.Power(power, Expression.Convert(exponent, powerType))), first.Type),
					"/" => exprRules.Count == 2 ? Expression.Condition(Expression.Equal(exprRules[1], zero), zero, Expression.Divide(first, exprRules[1])) :
						Expression.Condition(
							exprRules.Skip(3).Aggregate(
								Expression.Or(Expression.Equal(exprRules[1], zero), Expression.Equal(exprRules[2], zero)),
								(zeroCondition, divisor) => Expression.Or(zeroCondition, Expression.Equal(divisor, zero))),
							zero,
							exprRules.Skip(3).Aggregate(Expression.Divide(Expression.Divide(first, exprRules[1]) , exprRules[2]),Expression.Divide)),
					_ => throw new NotImplementedException()
				};
			}

			throw new NotImplementedException();
		}
	}
}
