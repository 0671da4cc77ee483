/*
 * Builds LINQ expression trees from text and rules. Formula and predicate strings are wrapped as
 * custom rules and built by CommonLinqExpression. BuildExpressionRuleAsync first asks each
 * registered custom-rule builder and falls back to the built-in "parameterAccess" op, which
 * BuildExprParamAsync resolves. It does this from a dotted path against the context's sources, or
 * from a member of a small set of static types. The BuildExpr* helpers turn literal text into
 * typed constant expressions, with nullable variants that map an empty string to a typed null.
 */
using BuildingBlocks.CommonLinq.Abstractions;
using BuildingBlocks.CommonLinq.Contracts;
using Microsoft.Extensions.DependencyInjection;
using System.Linq.Expressions;

namespace BuildingBlocks.CommonLinq.Core.Services;

public class NulledCommonLinqExpressionBuilder : ICommonLinqExpressionBuilder
{
    // The static classes BuildExprParamAsync resolves; their names are never given the default parameter.
    private static readonly string[] StaticClassNames = ["datetime", "dateonly", "datetimeoffset", "int", "long", "decimal", "string", "math"];

    /// <summary>
    /// Builds no tree itself: it hands the raw formula to whichever builder handles the
    /// "formula_string" rule.
    /// </summary>
    public virtual async Task<Expression> BuildExprFormulaAsync(string formula, ICommonLinqExpressionBuilderContext context, CancellationToken cancellationToken)
    {
        return await new CommonLinqExpression
        {
            ExprCustomRule = new()
            {
                Op = "formula_string",
                Type = "formula_string",
                Value = formula
            }
        }.BuildExpressionAsync(context, cancellationToken).ConfigureAwait(false);
    }

    public virtual async Task<Expression> BuildExprPredicateAsync(string predicate, ICommonLinqExpressionBuilderContext context, CancellationToken cancellationToken)
    {
        return await new CommonLinqExpression
        {
            ExprCustomRule = new()
            {
                Op = "predicate_string",
                Type = "predicate_string",
                Value = predicate
            }
        }.BuildExpressionAsync(context, cancellationToken).ConfigureAwait(false);
    }

    public virtual async Task<Expression> BuildExprParamAsync(string expr, ICommonLinqExpressionBuilderContext context, CancellationToken cancellationToken)
    {
        if (string.IsNullOrEmpty(expr))
        {
            throw new ArgumentNullException(nameof(expr), "while BuildExprParamAsync");
        }

        //auto append default parameter when arg is not specify
        //e.g. "property1" -> "$.property1"" (default parameter is $, the first parameter in context)
        //e.g. "property1.property2" -> "$.property1.property2"" 
        //e.g. "static" -> "static"

        var isPrefixConstant = context.TryGetConstant(expr.Split('.')[0], out var _);
        // The prefix is the first dotted segment. A name known as a constant or parameter, or a
        // static class name in any casing, is left as is.
        var isPrefixParameter = context.TryGetParameter(expr.Split('.')[0], out var _);
        if (!isPrefixConstant && !isPrefixParameter && !StaticClassNames.Contains(expr.Split('.')[0].ToLower()))
        {
            //no parameter prefix found in expression, append default parameter $
            if (context.TryGetParameter(string.Empty, out var defaultParameter))
            {
                expr = $"{defaultParameter.Name}.{expr}";
            }
        }

        var exprSplitted = expr.Split('.');
        var exprParamName = exprSplitted[0];

        //parameterAccess via args
        if (expr.Contains('.'))
        {
            var memberNames = exprSplitted.Skip(1).ToArray();
            // Each remaining segment becomes an instance property access, so "$.Order.Total"
            // becomes Property(Property($, "Order"), "Total"). Expression.Property throws
            // ArgumentException when a segment is not a property of the current type.
            if (context.TryGetSource(exprParamName, out var source))
            {
                //clr runtime type formated as $.<propertyName>
                return memberNames
                    .Aggregate(source, Expression.Property);
            }

            //static class access
            Expression? staticMember = exprParamName.ToLower() switch
            {
                "datetime" => memberNames[0].StaticProperty<DateTime>(),
                "dateonly" => memberNames[0].StaticProperty<DateOnly>(),
                "datetimeoffset" => memberNames[0].StaticProperty<DateTimeOffset>(),
                "int" => memberNames[0].StaticProperty<int>(),
                "long" => memberNames[0].StaticProperty<long>(),
                "decimal" => memberNames[0].StaticProperty<decimal>(),
                "string" => memberNames[0].StaticProperty<string>(),
                "math" => memberNames.Length == 1
                ? memberNames[0].ToLower() switch
                {
                    "pi" => Expression.Constant(Math.PI),
                    "e" => Expression.Constant(Math.E),
                    "tau" => Expression.Constant(2.0 * Math.PI),
                    _ => null!
                }
                : null,
                _ => null!
            };
            if (staticMember is not null)
            {
                return memberNames
                   .Skip(1).Aggregate(staticMember, Expression.Property);
            }
        }
        else
        {
            // With no dot, only a context source name resolves, so a bare static class name such
            // as "math" falls through to the exception.
            if (context.TryGetSource(expr, out var source))
            {
                return source;
            }
        }
        // Every unresolved path ends here with ArgumentNullException, even though expr is not
        // null.
        throw new ArgumentNullException(nameof(expr), "not resolved expr: " + expr);
    }

    /// <summary>
    /// The Parse overloads without a format provider use the current culture, and they throw on
    /// text that does not parse.
    /// </summary>
    public virtual Expression BuildExprDecimal(string expr) => Expression.Constant(decimal.Parse(expr));
    public virtual Expression BuildExprDatetime(string expr) => Expression.Constant(DateTime.Parse(expr));
    public virtual Expression BuildExprDatetimeoffset(string expr) => Expression.Constant(DateTimeOffset.Parse(expr));
    public virtual Expression BuildExprTimespan(string expr) => Expression.Constant(TimeSpan.Parse(expr));
    public virtual Expression BuildExprGuid(string expr) => Expression.Constant(Guid.Parse(expr));
    /// <summary>
    /// An empty string gives a null constant typed char?, while any other text gives a plain char
    /// constant of its first character, so "ab" yields 'a'.
    /// </summary>
    public virtual Expression BuildExprCharValue(string? expr) => string.IsNullOrEmpty(expr) ? Expression.Constant(null, typeof(char?)) : BuildExprChar(expr);
    public virtual Expression BuildExprChar(string expr) => Expression.Constant(expr[0]);
    public virtual Expression BuildExprGuidValue(string? expr) => !string.IsNullOrEmpty(expr) ? BuildExprGuid(expr) : Expression.Constant(null, typeof(Guid?));
    public virtual Expression BuildExprTimespanValue(string? expr) => !string.IsNullOrEmpty(expr) ? BuildExprTimespan(expr) : Expression.Constant(null, typeof(TimeSpan?));
    public virtual Expression BuildExprDatetimeoffsetValue(string? expr) => !string.IsNullOrEmpty(expr) ? BuildExprDatetimeoffset(expr) : Expression.Constant(null, typeof(DateTimeOffset?));
    public virtual Expression BuildExprDatetimeValue(string? expr) => !string.IsNullOrEmpty(expr) ? BuildExprDatetime(expr) : Expression.Constant(null, typeof(DateTime?));
    /// <summary>
    /// The result's static type depends on the input. "" gives Constant(null) typed decimal?, but
    /// "1.5" gives Constant(1.5m) typed decimal. Callers mixing both may need a Convert.
    /// </summary>
    public virtual Expression BuildExprDecimalValue(string? expr) => !string.IsNullOrEmpty(expr) ? BuildExprDecimal(expr) : Expression.Constant(null, typeof(decimal?));
    /// <summary>
    /// Expression.Constant(object) takes its type from the runtime value, not from T.
    /// </summary>
    public virtual Expression BuildExprTyped<T>(T expr) where T : notnull => Expression.Constant(expr);

    public virtual async Task<Expression> BuildExpressionRuleAsync(ICommonLinqExpressionBuilderContext context, IHasCommonLinqExpressionCustomRule rule, CancellationToken cancellationToken)
    {
        // Builders run in service registration order, and CanBuildExpression is checked lazily per
        // builder. A builder that returns null passes the rule on to the next one, and the first
        // non-null result wins.
        var ruleBuilders = context.Services.GetServices<ICommonLinqExpressionCustomRuleBuilderService>().Where(f => f.CanBuildExpression(context, rule));
        foreach (var ruleBuilder in ruleBuilders)
        {
            var built = await ruleBuilder.BuildExpressionAsync(context, rule, cancellationToken).ConfigureAwait(false);
            if (built is not null)
            {
                return built;
            }
        }
        // "parameterAccess" is the only op built in. Any other op that no custom builder handled
        // throws NotImplementedException.
        switch (rule.Op)
        {
            case "parameterAccess":
                {
                    return await BuildExprParamAsync(rule.Value, context, cancellationToken).ConfigureAwait(false);
                }
        }

        throw new NotImplementedException($"Expression Rule Builder faild to build Op: {rule.Op} Type: {rule.Type}, Value: {rule.Value}");
    }
}
