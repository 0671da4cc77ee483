/*
 * Builds calls to static decimal methods for function-call nodes whose Func names one of the ten
 * supported decimal operations. The nested OP_MAP normalises Func for both CanBuildExpression and
 * BuildExpressionAsync. The built argument expressions and the mapped name go to BuildStaticCall,
 * and a null result there becomes the exception from NoOverloadException.
 */
using BuildingBlocks.CommonLinq.Abstractions;
using System;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace BuildingBlocks.CommonLinq.Core.Services.CommonLinqFunctionCallExpressions
{
	public class CommonLinqFunctionCallExpressionDecimalBuilderService : AbstractCommonLinqFunctionCallExpressionBuilderService
	{
		private static class SupportedFuncCallDecimal
		{
			public const string ROUND = "ROUND";
			public const string FLOOR = "FLOOR";
			public const string CEILING = "CEILING";
			public const string TRUNCATE = "TRUNCATE";
			public const string ADD = "ADD";
			public const string SUBTRACT = "SUBTRACT";
			public const string MULTIPLY = "MULTIPLY";
			public const string DIVIDE = "DIVIDE";
			public const string REMAINDER = "REMAINDER";
			public const string NEGATE = "NEGATE";
			/// <summary>
			/// Matching ignores case: "round", "Decimal.Round" and "DECIMAL.ROUND" all give ROUND,
			/// and anything else gives null, which CanBuildExpression reports as unsupported.
			/// </summary>
			public static string? OP_MAP(string op) => op.ToUpperInvariant() switch
			{
				"ROUND" or "DECIMAL.ROUND" => ROUND,
				"FLOOR" or "DECIMAL.FLOOR" => FLOOR,
				"CEILING" or "DECIMAL.CEILING" => CEILING,
				"TRUNCATE" or "DECIMAL.TRUNCATE" => TRUNCATE,
				"ADD" or "DECIMAL.ADD" => ADD,
				"SUBTRACT" or "DECIMAL.SUBTRACT" => SUBTRACT,
				"MULTIPLY" or "DECIMAL.MULTIPLY" => MULTIPLY,
				"DIVIDE" or "DECIMAL.DIVIDE" => DIVIDE,
				"REMAINDER" or "DECIMAL.REMAINDER" => REMAINDER,
				"NEGATE" or "DECIMAL.NEGATE" => NEGATE,
				_ => null
			};
		}
		public override bool CanBuildExpression(
			ICommonLinqExpressionBuilderContext context,
			IHasCommonLinqFunctionCallExpression args)
		{
			return string.IsNullOrEmpty(SupportedFuncCallDecimal.OP_MAP(args.Func)) == false;
		}

		public override async Task<Expression> BuildExpressionAsync(
			ICommonLinqExpressionBuilderContext context,
			IHasCommonLinqFunctionCallExpression args,
			CancellationToken cancellationToken)
		{
			Expression[] funcArgsExprs = await BuildArgExpressionsAsync(context, args, cancellationToken)
				.ConfigureAwait(false);

            // This is non-null only for a Func that CanBuildExpression accepts, and the value is
            // the uppercase constant, not the CLR casing of the method name.
            string functionCallMethodName = SupportedFuncCallDecimal.OP_MAP(args.Func)!;

			return BuildStaticCall(
				typeof(decimal),
                functionCallMethodName,
				funcArgsExprs) ?? throw NoOverloadException(args.Func, funcArgsExprs);
		}
	}
}
