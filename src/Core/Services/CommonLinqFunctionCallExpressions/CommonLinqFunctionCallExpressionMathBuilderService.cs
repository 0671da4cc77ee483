/*
 * Builds calls to static System.Math methods for function-call nodes, covering trigonometric,
 * hyperbolic, exponential, logarithmic, rounding, sign and min/max functions. CanBuildExpression
 * and BuildExpressionAsync both resolve Func through the nested OP_MAP. BuildExpressionAsync
 * builds the argument expressions first, then asks BuildStaticCall for a Math method with the
 * mapped name that fits them. When none is found, it throws the exception from
 * NoOverloadException.
 */
using BuildingBlocks.CommonLinq.Abstractions;
using System;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace BuildingBlocks.CommonLinq.Core.Services.CommonLinqFunctionCallExpressions
{
	public class CommonLinqFunctionCallExpressionMathBuilderService : AbstractCommonLinqFunctionCallExpressionBuilderService
	{
		private static class SupportedFuncCallMath
		{
			public const string ABS = "ABS";
			public const string ACOS = "ACOS";
			public const string ASIN = "ASIN";
			public const string ATAN = "ATAN";
			public const string ATAN2 = "ATAN2";
			public const string CEILING = "CEILING";
			public const string COS = "COS";
			public const string COSH = "COSH";
			public const string EXP = "EXP";
			public const string FLOOR = "FLOOR";
			public const string LOG = "LOG";
			public const string LOG10 = "LOG10";
			public const string MAX = "MAX";
			public const string MIN = "MIN";
			public const string POW = "POW";
			public const string ROUND = "ROUND";
			public const string SIGN = "SIGN";
			public const string SIN = "SIN";
			public const string SINH = "SINH";
			public const string SQRT = "SQRT";
			public const string TAN = "TAN";
			public const string TANH = "TANH";
			public const string TRUNCATE = "TRUNCATE";
			/// <summary>
			/// Upper-cases Func with the invariant culture, then accepts each name bare or with a
			/// MATH. prefix, so "math.sqrt" becomes SQRT, while a name not listed here gives null.
			/// </summary>
			public static string? OP_MAP(string op) => op.ToUpperInvariant() switch
			{
				"ABS" or "MATH.ABS" => ABS,
				"ACOS" or "MATH.ACOS" => ACOS,
				"ASIN" or "MATH.ASIN" => ASIN,
				"ATAN" or "MATH.ATAN" => ATAN,
				"ATAN2" or "MATH.ATAN2" => ATAN2,
				"CEILING" or "MATH.CEILING" => CEILING,
				"COS" or "MATH.COS" => COS,
				"COSH" or "MATH.COSH" => COSH,
				"EXP" or "MATH.EXP" => EXP,
				"FLOOR" or "MATH.FLOOR" => FLOOR,
				"LOG" or "MATH.LOG" => LOG,
				"LOG10" or "MATH.LOG10" => LOG10,
				"MAX" or "MATH.MAX" => MAX,
				"MIN" or "MATH.MIN" => MIN,
				"POW" or "MATH.POW" => POW,
				"ROUND" or "MATH.ROUND" => ROUND,
				"SIGN" or "MATH.SIGN" => SIGN,
				"SIN" or "MATH.SIN" => SIN,
				"SINH" or "MATH.SINH" => SINH,
				"SQRT" or "MATH.SQRT" => SQRT,
				"TAN" or "MATH.TAN" => TAN,
				"TANH" or "MATH.TANH" => TANH,
				"TRUNCATE" or "MATH.TRUNCATE" => TRUNCATE,
				_ => null
			};
		}
		public override bool CanBuildExpression(
			ICommonLinqExpressionBuilderContext context,
			IHasCommonLinqFunctionCallExpression args)
		{
			return string.IsNullOrEmpty(SupportedFuncCallMath.OP_MAP(args.Func)) == false;
		}

		public override async Task<Expression> BuildExpressionAsync(
			ICommonLinqExpressionBuilderContext context,
			IHasCommonLinqFunctionCallExpression args,
			CancellationToken cancellationToken)
		{
			Expression[] funcArgsExprs = await BuildArgExpressionsAsync(context, args, cancellationToken)
				.ConfigureAwait(false);

			// This is non-null only when CanBuildExpression accepted this Func; the choice of
			// overload is left to BuildStaticCall, which receives the built argument expressions.
			string functionCallMethodName = SupportedFuncCallMath.OP_MAP(args.Func)!;

			return BuildStaticCall(
				typeof(Math),
				functionCallMethodName,
				funcArgsExprs)
				?? throw NoOverloadException(args.Func, funcArgsExprs);
		}
	}
}
