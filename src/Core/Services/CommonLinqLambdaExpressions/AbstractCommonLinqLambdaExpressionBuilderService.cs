using BuildingBlocks.CommonLinq.Abstractions;
using System.Linq.Expressions;

namespace BuildingBlocks.CommonLinq.Core.Services.CommonLinqLambdaExpressions;

/// <summary>
/// Builds CALL <c>Lambda(params, body)</c> — a lambda as an INPUT construct
/// (prefix notation), e.g. <c>x => x.Price * 2</c>. This is what lets a lambda
/// be handed to a method-call op as an argument: agg ops on subqueries
/// (<c>AVG(Proteins * Fats, p =&gt; p.Id != nextprotid)</c>), filter/map/reduce,
/// user-defined functions.
/// <para>
/// The lambda parameters must already be registered in
/// <see cref="ICommonLinqExpressionBuilderContext.PushParameter"/> by the
/// enclosing method-call op; a parameter that is not registered in the
/// current scope fails fast.
/// </para>
/// </summary> 
public abstract class AbstractCommonLinqLambdaExpressionBuilderService : AbstractCommonLinqExpressionBuilderService<IHasCommonLinqLambdaExpression>
{

}
