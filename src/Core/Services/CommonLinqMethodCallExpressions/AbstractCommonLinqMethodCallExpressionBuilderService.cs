using System.Linq.Expressions;

namespace BuildingBlocks.CommonLinq.Core.Services.CommonLinqMethodCallExpressions;

/// <summary>
/// Shared base of the method-call op handlers. Implementors say
/// <i>when</i> an op applies (<see cref="CanBuildExpression"/>) and <i>how</i>
/// to assemble the construct.
/// </summary> 
public abstract class AbstractCommonLinqMethodCallExpressionBuilderService : AbstractCommonLinqExpressionBuilderService<Abstractions.IHasCommonLinqMethodCallExpression>, Abstractions.ICommonLinqMethodCallExpressionBuilderService
{

}
