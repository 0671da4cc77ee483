using System.Linq.Expressions;

namespace BuildingBlocks.CommonLinq.Abstractions;

/// <summary>
/// What one build sees: the services, the rule builder, the parameters and constants by name, and
/// the types it may resolve or generate.
/// </summary>
public interface ICommonLinqExpressionBuilderContext
{
    IServiceProvider Services { get; }
    ICommonLinqExpressionBuilder RuleBuilder { get; }
    IReadOnlyList<ParameterExpression> UsedParametersExpression { get; }
    Type RestrictTargetOutputType { get; }
    IDisposable PushParameter(ParameterExpression parameter);
    bool TryGetSource(string name, out Expression parameter);
    bool TryGetParameter(string name, out ParameterExpression parameter);
    bool TryGetConstant(string name, out Expression constant);
    bool TryGetType(string typeName, out Type type);
    Task<Type> GenerateTypeAsync(string nameHint, IEnumerable<(string, Type)> fieldsTypes, CancellationToken cancellationToken);
}
