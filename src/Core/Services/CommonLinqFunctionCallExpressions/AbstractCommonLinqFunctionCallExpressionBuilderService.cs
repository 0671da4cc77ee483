/*
 * Base class for function-call builders, fixing the argument type to
 * IHasCommonLinqFunctionCallExpression; the DateTime, decimal, Math and string builders derive
 * from it.
 */
using System.Linq.Expressions;

namespace BuildingBlocks.CommonLinq.Core.Services.CommonLinqFunctionCallExpressions
{
	public abstract class AbstractCommonLinqFunctionCallExpressionBuilderService
		: AbstractCommonLinqExpressionBuilderService<Abstractions.IHasCommonLinqFunctionCallExpression>
		, Abstractions.ICommonLinqFunctionCallExpressionBuilderService
	{
		protected AbstractCommonLinqFunctionCallExpressionBuilderService() { }
	}
}
