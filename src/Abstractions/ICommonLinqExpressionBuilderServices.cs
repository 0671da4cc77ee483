using System.Linq.Expressions;

namespace BuildingBlocks.CommonLinq.Abstractions;

// Each family is asked in registration order: CanBuildExpression first, then BuildExpressionAsync;
// a null result lets the next service of the family try (see CommonLinqExpression.BuildExpressionAsync).

/// <summary>
/// Builds an operation payload (rule set, rule, rules 2..7, left/right) for the operators it claims.
/// </summary>
public interface ICommonLinqExpressionOperationRulesBuilder
{
    bool CanBuildExpression(ICommonLinqExpressionBuilderContext context, IHasCommonLinqExpressionOperation args);
    Task<Expression> BuildExpressionAsync(ICommonLinqExpressionBuilderContext context, IHasCommonLinqExpressionOperation args, CancellationToken cancellationToken);
}

/// <summary>
/// Builds a custom rule; registered by the library's caller.
/// </summary>
public interface ICommonLinqExpressionCustomRuleBuilderService
{
    bool CanBuildExpression(ICommonLinqExpressionBuilderContext context, IHasCommonLinqExpressionCustomRule args);
    Task<Expression> BuildExpressionAsync(ICommonLinqExpressionBuilderContext context, IHasCommonLinqExpressionCustomRule args, CancellationToken cancellationToken);
}

/// <summary>
/// Builds a custom rule whose value is a wrapped any; registered by the library's caller.
/// </summary>
public interface ICommonLinqExpressionCustomRuleAnyBuilderService
{
    bool CanBuildExpression(ICommonLinqExpressionBuilderContext context, IHasCommonLinqExpressionCustomRuleAny args);
    Task<Expression> BuildExpressionAsync(ICommonLinqExpressionBuilderContext context, IHasCommonLinqExpressionCustomRuleAny args, CancellationToken cancellationToken);
}

public interface ICommonLinqConditionalExpressionRuleBuilderService
{
    bool CanBuildExpression(ICommonLinqExpressionBuilderContext context, IHasCommonLinqConditionalExpression args);
    Task<Expression> BuildExpressionAsync(ICommonLinqExpressionBuilderContext context, IHasCommonLinqConditionalExpression args, CancellationToken cancellationToken);
}

public interface ICommonLinqFunctionCallExpressionBuilderService
{
    bool CanBuildExpression(ICommonLinqExpressionBuilderContext context, IHasCommonLinqFunctionCallExpression args);
    Task<Expression> BuildExpressionAsync(ICommonLinqExpressionBuilderContext context, IHasCommonLinqFunctionCallExpression args, CancellationToken cancellationToken);
}

public interface ICommonLinqMethodCallExpressionBuilderService
{
    bool CanBuildExpression(ICommonLinqExpressionBuilderContext context, IHasCommonLinqMethodCallExpression args);
    Task<Expression> BuildExpressionAsync(ICommonLinqExpressionBuilderContext context, IHasCommonLinqMethodCallExpression args, CancellationToken cancellationToken);
}

public interface ICommonLinqLambdaExpressionBuilderService
{
    bool CanBuildExpression(ICommonLinqExpressionBuilderContext context, IHasCommonLinqLambdaExpression args);
    Task<Expression> BuildExpressionAsync(ICommonLinqExpressionBuilderContext context, IHasCommonLinqLambdaExpression args, CancellationToken cancellationToken);
}

public interface ICommonLinqInitObjectExpressionBuilderService
{
    bool CanBuildExpression(ICommonLinqExpressionBuilderContext context, IHasCommonLinqInitObjectExpression args);
    Task<Expression> BuildExpressionAsync(ICommonLinqExpressionBuilderContext context, IHasCommonLinqInitObjectExpression args, CancellationToken cancellationToken);
}
