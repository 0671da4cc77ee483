/*
 * Declares the shapes that the payload of one node in a serialized expression tree can expose, so
 * builder services can read a payload by its shape and not by its concrete message type. Operation
 * shapes carry an Op string. Their operands come in one of several layouts: a rule list, one rule,
 * a left and right pair, or two to seven numbered rules. Other shapes cover custom rules,
 * conditionals, function and method calls, lambdas and object initialisation.
 */
using System.Linq.Expressions;
using BuildingBlocks.CommonLinq.Contracts;
using Google.Protobuf.Collections;

namespace BuildingBlocks.CommonLinq.Abstractions;

/// <summary>
/// A payload that builds its own expression instead of being handed to a builder service.
/// </summary>
public interface IHasCommonLinqBuildExpression
{
    /// <summary>
    /// The Task result may hold null, so callers must check it before using the expression.
    /// </summary>
    Task<Expression?> BuildExpressionAsync(ICommonLinqExpressionBuilderContext context, CancellationToken cancellationToken);
}

public interface IHasCommonLinqExpressionOperation
{
    string Op { get; }
}

public interface IHasCommonLinqExpressionRuleSet
{
    RepeatedField<CommonLinqExpression> Rules { get; }
}

public interface IHasCommonLinqExpressionRule
{
    CommonLinqExpression Rule { get; }
}

public interface IHasCommonLinqLeftRightRules
{
    CommonLinqExpression Left { get; }
    CommonLinqExpression Right { get; }
}

public interface IHasCommonLinqExpressionRules2
{
    CommonLinqExpression Rule1 { get; }
    CommonLinqExpression Rule2 { get; }
}

public interface IHasCommonLinqExpressionRules3
{
    CommonLinqExpression Rule1 { get; }
    CommonLinqExpression Rule2 { get; }
    CommonLinqExpression Rule3 { get; }
}

public interface IHasCommonLinqExpressionRules4
{
    CommonLinqExpression Rule1 { get; }
    CommonLinqExpression Rule2 { get; }
    CommonLinqExpression Rule3 { get; }
    CommonLinqExpression Rule4 { get; }
}

public interface IHasCommonLinqExpressionRules5
{
    CommonLinqExpression Rule1 { get; }
    CommonLinqExpression Rule2 { get; }
    CommonLinqExpression Rule3 { get; }
    CommonLinqExpression Rule4 { get; }
    CommonLinqExpression Rule5 { get; }
}

public interface IHasCommonLinqExpressionRules6
{
    CommonLinqExpression Rule1 { get; }
    CommonLinqExpression Rule2 { get; }
    CommonLinqExpression Rule3 { get; }
    CommonLinqExpression Rule4 { get; }
    CommonLinqExpression Rule5 { get; }
    CommonLinqExpression Rule6 { get; }
}

public interface IHasCommonLinqExpressionRules7
{
    CommonLinqExpression Rule1 { get; }
    CommonLinqExpression Rule2 { get; }
    CommonLinqExpression Rule3 { get; }
    CommonLinqExpression Rule4 { get; }
    CommonLinqExpression Rule5 { get; }
    CommonLinqExpression Rule6 { get; }
    CommonLinqExpression Rule7 { get; }
}

public interface IHasCommonLinqExpressionCustomRule
{
    /// <summary>
    /// Value here is a plain string. IHasCommonLinqExpressionCustomRuleAny below has the same three
    /// members, but its Value is a wrapped any.
    /// </summary>
    string Op { get; }
    string Value { get; }
    string Type { get; }
}

public interface IHasCommonLinqExpressionCustomRuleAny
{
    string Op { get; }
    CommonLinqWrappedAny Value { get; }
    string Type { get; }
}

public interface IHasCommonLinqConditionalExpression
{
    /// <summary>
    /// Branches is a protobuf RepeatedField, which keeps its items in order. DefaultBranch is a
    /// single expression outside that list.
    /// </summary>
    RepeatedField<CommonLinqConditionalBranch> Branches { get; }
    CommonLinqExpression DefaultBranch { get; }
}

public interface IHasCommonLinqFunctionCallExpression
{
    string Func { get; }
    RepeatedField<CommonLinqExpression> Args { get; }
}

public interface IHasCommonLinqMethodCallExpression
{
    CommonLinqExpression Target { get; }
    string Method { get; }
    RepeatedField<CommonLinqExpression> Args { get; }
}

public interface IHasCommonLinqLambdaExpression
{
    /// <summary>
    /// Params holds names only, as strings, so a parameter's type must come from somewhere else.
    /// Body refers to the parameters by these names.
    /// </summary>
    RepeatedField<string> Params { get; }
    CommonLinqExpression Body { get; }
}

public interface IHasCommonLinqInitObjectExpression
{
    bool IsRuntime { get; }
    string ClrType { get; }
    MapField<string, CommonLinqExpression> RulesMap { get; }
}

/// <summary>
/// A holder of either a field name or an expression (see CommonLinqQueryDatasetDefinitionExtensions).
/// </summary>
public interface ICommonLinqHasFieldOrExpr
{
    string Field { get; }
    CommonLinqExpression Expr { get; }
    bool? FieldTrueExprFalseNoneNull();
}
