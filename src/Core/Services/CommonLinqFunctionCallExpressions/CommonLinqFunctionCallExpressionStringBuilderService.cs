/*
 * Builds string method calls for function-call nodes, trying a static string method first and an
 * instance method second. The nested OP_MAP decides support for CanBuildExpression and supplies
 * the method name for BuildExpressionAsync. BuildExpressionAsync builds the argument expressions,
 * renames SEARCH, and tries BuildStaticCall and then BuildInstanceCall. It throws the
 * NoOverloadException result when both return null.
 */
using BuildingBlocks.CommonLinq.Abstractions;
using System;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace BuildingBlocks.CommonLinq.Core.Services.CommonLinqFunctionCallExpressions
{
	public class CommonLinqFunctionCallExpressionStringBuilderService : AbstractCommonLinqFunctionCallExpressionBuilderService
	{
		private static class SupportedFuncCallString
		{
			public const string CONCAT = "CONCAT";
			public const string JOIN = "JOIN";
			public const string ISNULLOREMPTY = "ISNULLOREMPTY";
			public const string ISNULLORWHITESPACE = "ISNULLORWHITESPACE";
			public const string TRIM = "TRIM";
			public const string TRIMSTART = "TRIMSTART";
			public const string TRIMEND = "TRIMEND";
			public const string SEARCH = "SEARCH";
			public const string STARTSWITH = "STARTSWITH";
			public const string ENDSWITH = "ENDSWITH";
			public const string COMPARE = "COMPARE";
			/// <summary>
			/// Prefixes differ by name: CONCAT through TRIMEND accept both STRING. and STR., while
			/// SEARCH, STARTSWITH, ENDSWITH and COMPARE accept only STR. or the bare name, so
			/// "String.StartsWith" maps to null.
			/// </summary>
			public static string? OP_MAP(string op) => op.ToUpperInvariant() switch
			{
				"CONCAT" or "STRING.CONCAT" or "STR.CONCAT" => CONCAT,
				"JOIN" or "STRING.JOIN" or "STR.JOIN" => JOIN,
				"ISNULLOREMPTY" or "STRING.ISNULLOREMPTY" or "STR.ISNULLOREMPTY" => ISNULLOREMPTY,
				"ISNULLORWHITESPACE" or "STRING.ISNULLORWHITESPACE" or "STR.ISNULLORWHITESPACE" => ISNULLORWHITESPACE,

				"TRIM" or "STRING.TRIM" or "STR.TRIM" => TRIM,
				"TRIMSTART" or "STRING.TRIMSTART" or "STR.TRIMSTART" => TRIMSTART,
				"TRIMEND" or "STRING.TRIMEND" or "STR.TRIMEND" => TRIMEND,

				"SEARCH" or "STR.SEARCH" => SEARCH,

				"STARTSWITH" or "STR.STARTSWITH" => STARTSWITH,
				"ENDSWITH" or "STR.ENDSWITH" => ENDSWITH,

				"COMPARE" or "STR.COMPARE" => COMPARE,
				_ => null
			};
		}
		public override bool CanBuildExpression(
			ICommonLinqExpressionBuilderContext context,
			IHasCommonLinqFunctionCallExpression args)
		{
            return string.IsNullOrEmpty(SupportedFuncCallString.OP_MAP(args.Func)) == false;
		}

		public override async Task<Expression> BuildExpressionAsync(
			ICommonLinqExpressionBuilderContext context,
			IHasCommonLinqFunctionCallExpression args,
			CancellationToken cancellationToken)
		{
			Expression[] funcArgsExprs = await BuildArgExpressionsAsync(context, args, cancellationToken)
				.ConfigureAwait(false);

            string functionCallMethodName = SupportedFuncCallString.OP_MAP(args.Func)!;
			// SEARCH is sent on as CONTAINS: "str.search" maps to SEARCH and then becomes
			// CONTAINS.
			functionCallMethodName = functionCallMethodName == SupportedFuncCallString.SEARCH ? "CONTAINS" : functionCallMethodName;

			return BuildStaticCall(
				typeof(string),
                functionCallMethodName,
				funcArgsExprs) ??
				BuildInstanceCall(
					typeof(string),
					functionCallMethodName,
					funcArgsExprs)
				?? throw NoOverloadException(args.Func, funcArgsExprs);
		}
	}
}
