/*
 * Builds calls to static DateTime members for function-call nodes whose Func names a supported
 * date function. CanBuildExpression and BuildExpressionAsync share the nested OP_MAP, so a Func
 * accepted by one is resolved the same way by the other. The argument expressions come from
 * BuildArgExpressionsAsync and the call from BuildStaticCall.
 */
using BuildingBlocks.CommonLinq.Abstractions;
using System;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;


namespace BuildingBlocks.CommonLinq.Core.Services.CommonLinqFunctionCallExpressions
{
	public class CommonLinqFunctionCallExpressionDateTimeBuilderService : AbstractCommonLinqFunctionCallExpressionBuilderService
	{
		private static class SupportedFuncCallDateTime
		{
			public const string DAYSINMONTH = "DAYSINMONTH";
			public const string ISLEAPYEAR = "ISLEAPYEAR";
			/// <summary>
			/// Matching ignores case, and the bare name and the DATETIME.-prefixed form map to the
			/// same uppercase constant, so "DateTime.IsLeapYear" gives ISLEAPYEAR.
			/// </summary>
			public static string? OP_MAP(string op) => op.ToUpperInvariant() switch
			{
				"DAYSINMONTH" or "DATETIME.DAYSINMONTH" => DAYSINMONTH,
				"ISLEAPYEAR" or "DATETIME.ISLEAPYEAR" => ISLEAPYEAR,
				_ => null
			};
		}
		public override bool CanBuildExpression(
			ICommonLinqExpressionBuilderContext context,
			IHasCommonLinqFunctionCallExpression args)
		{
            return string.IsNullOrEmpty(SupportedFuncCallDateTime.OP_MAP(args.Func)) == false;
		}

		public override async Task<Expression> BuildExpressionAsync(
			ICommonLinqExpressionBuilderContext context,
			IHasCommonLinqFunctionCallExpression args,
			CancellationToken cancellationToken)
		{
			Expression[] funcArgsExprs = await BuildArgExpressionsAsync(context, args, cancellationToken)
				.ConfigureAwait(false);

			string functionCallMethodName = SupportedFuncCallDateTime.OP_MAP(args.Func)!;

			return BuildStaticCall(
				typeof(DateTime),
				functionCallMethodName,
				funcArgsExprs)
				?? throw NoOverloadException(args.Func, funcArgsExprs);
		}
	}
}
