/*
 * Base class for operation-rule builders: it fixes the argument type to
 * IHasCommonLinqExpressionOperation, and concrete subclasses override CanBuildExpression and
 * BuildExpressionAsync.
 */
using BuildingBlocks.CommonLinq.Abstractions;
using System.Linq.Expressions;

namespace BuildingBlocks.CommonLinq.Core.Services.CommonLinqExpressionOperations
{
	public abstract class AbstractCommonLinqExpressionOperationRulesBuilderService
		: AbstractCommonLinqExpressionBuilderService<IHasCommonLinqExpressionOperation>
		, ICommonLinqExpressionOperationRulesBuilder
	{
		protected AbstractCommonLinqExpressionOperationRulesBuilderService() { }
	}
}
