using BuildingBlocks.CommonLinq.Contracts;
using System.Linq;

namespace BuildingBlocks.CommonLinq;

/// <summary>
/// Provides convenient methods for constructing common LINQ expressions,
/// including lambda expressions, method calls, rule operations,
/// and dynamic entity projections.
///
/// This builder encapsulates creation of `CommonLinqExpression`, `CommonLinqLambdaExpression`,
/// `CommonLinqMethodCallExpression`, and related contracts in a consistent form.
/// </summary>
public static class CommonLinqExpressionBuilder
{
    /// <summary>
    /// Creates a lambda expression instance with a single parameter and an expression parameter body.
    /// For example: x => x.Age > 18
    /// </summary>
    /// <param name="param">The lambda parameter name.</param>
    /// <param name="expr">The expression for the lambda body (e.g., "x.Age > 18").</param>
    public static CommonLinqLambdaExpression CreateLambdaExpressionInstanceForExprParams(string param, string expr)
        => CreateLambdaExpressionInstanceForExprParams([param], expr);
    /// <summary>
    /// Creates a lambda expression instance with an expression parameter body.
    /// Supports multiple parameters: (x, y) => x + y + 5
    /// </summary>
    /// <param name="param">An array of lambda parameter names.</param>
    /// <param name="expr">The expression for the lambda body (e.g., "x + y + 5" , "u.LastName = &amp;lmda&amp;2" ).</param>
    public static CommonLinqLambdaExpression CreateLambdaExpressionInstanceForExprParams(string[] param, string expr)
    {
        // The string is wrapped as an ExprParam node, so the body stays unparsed text here;
        // interpreting it is left to whatever later builds the expression.
        return CreateLambdaExpressionInstance(param, new CommonLinqExpression()
        {
            ExprParam = expr
        });
    }

    /// <summary>
    /// Creates a lambda expression instance based on a body (CommonLinqExpression).
    /// For example: x => [body]
    /// </summary>
    /// <param name="param">The lambda parameter name.</param>
    /// <param name="body">The body of the lambda expression.</param>
    public static CommonLinqLambdaExpression CreateLambdaExpressionInstance(string param, CommonLinqExpression body)
        => CreateLambdaExpressionInstance([param], body);
    /// <summary>
    /// Creates a multi-parameter lambda expression instance.
    /// For example: (x, y) => ...
    /// </summary>
    /// <param name="param">An array of parameter names.</param>
    /// <param name="body">The lambda body expression.</param>
    public static CommonLinqLambdaExpression CreateLambdaExpressionInstance(string[] param, CommonLinqExpression body)
    {
        // The body is attached before the names are added; both end up on the same returned
        // message.
        CommonLinqLambdaExpression lambda = new() { Body = body };
        // Names keep their array order, and that order is the lambda's parameter position order.
        // An empty array produces a lambda with no parameters. A null element is rejected by the
        // protobuf repeated field.
        lambda.Params.AddRange(param);

        return lambda;
    }

    /// <summary>
    /// Creates a rule operation with a single rule.
    /// For example: RULE(RuleName)
    /// </summary>
    /// <param name="op">The operation name (e.g., "Rule").</param>
    /// <param name="rule">The rule name.</param>
    /// <param name="action">An optional callback to further configure the rule.</param>
    public static CommonLinqExpression CreateRuleOperationForExprParams(string op, string rule, Action<CommonLinqExpressionRule>? action = null)
    {
        // The wrapper expression carries the rule in its ExprRule case. Setting it selects that
        // case of the message's value oneof.
        CommonLinqExpression expression = new();
        CommonLinqExpressionRule commonLinqExpressionRule = new()
        {
            Op = op,
            Rule = new CommonLinqExpression()
            {
                ExprParam = rule
            }
        };
        // The rule is attached before the callback runs. The callback edits the same instance the
        // result holds, so its changes show up in the returned expression.
        expression.ExprRule = commonLinqExpressionRule;

        if (action != null)
        {
            action(commonLinqExpressionRule);
        }

        return expression;
    }

    /// <summary>
    /// Creates a rule set operation with multiple rules referenced by name.
    /// For example: RULESET(Rule1, Rule2, Rule3)
    /// </summary>
    /// <param name="op">The operation name (e.g., "RuleSet").</param>
    /// <param name="rules">An array of rule names to include.</param>
    /// <param name="action">An optional callback to further configure the rule set.</param>
    public static CommonLinqExpression CreateRuleSetOperationForExprParams(string op, string[] rules, Action<CommonLinqExpressionRuleSet>? action = null)
    {
        var expr = new CommonLinqExpression();
        var exprRuleSet = new CommonLinqExpressionRuleSet()
        {
            Op = op
        };

        // Each name becomes its own ExprParam node, kept in array order. An empty array yields a
        // rule set with no rules, not an error.
        exprRuleSet.Rules.AddRange(rules.Select(f => new CommonLinqExpression()
        {
            ExprParam = f
        }));

        // Assigning ExprRuleSet sets the value oneof to that case. This replaces any other case on
        // this fresh message.
        expr.ExprRuleSet = exprRuleSet;
        if (action != null)
        {
            // Runs after Rules is filled, so the callback sees and can reorder, add or remove the
            // rules built from names.
            action(exprRuleSet);
        }

        return expr;
    }
    /// <summary>
    /// Creates a rule set operation for inline rule expressions.
    /// For example: RULESET("Rules", x => x.Age &gt; 18, x => x.IsActive &amp;&amp; x.Age &lt; 60)
    /// </summary>
    /// <param name="op">The operation name (e.g., "RuleSet").</param>
    /// <param name="rules">An array of rule expressions.</param>
    /// <param name="action">An optional callback to further configure the rule set.</param>
    public static CommonLinqExpression CreateRuleSetOperationForExprRules(string op, CommonLinqExpression[] rules, Action<CommonLinqExpressionRuleSet>? action = null)
    {
        var expr = new CommonLinqExpression();
        var exprRuleSet = new CommonLinqExpressionRuleSet()
        {
            Op = op
        };

        // The given expressions are added as they are and in order, with no wrapping. Each should
        // already be a complete rule such as a lambda.
        exprRuleSet.Rules.AddRange(rules);

        expr.ExprRuleSet = exprRuleSet;
        if (action != null)
        {
            action(exprRuleSet);
        }

        return expr;
    }

    /// <summary>
    /// Creates a lambda expression.
    ///
    /// Structure of the lambda expression:
    /// - Parameters (Params): (x, y, z)
    /// - Body: the internal expression of the body, which can itself contain another lambda,
    ///   enabling overall structures like: ((x, y, z) => z => d => 10 + d + z + y + x) 
    ///   This can be expressed in <see cref="CommonLinqExpression"/>, with body ExprParam
    ///   being the parameterized expression "&amp;lmda&amp;2" binding the corresponding parameters.
    /// </summary>
    public static CommonLinqExpression CreateLambdaExpression(string[] p, string body, Action<CommonLinqLambdaExpression>? action = null)
        => CreateLambdaExpression(p, new CommonLinqExpression()
        {
            ExprParam = body
        }, action);

    /// <summary>
    /// Creates a full lambda expression.
    /// </summary>
    /// <param name="p">An array of parameter names.</param>
    /// <param name="body">The lambda body expression.</param>
    /// <param name="action">An optional callback to further configure the lambda.</param>
    public static CommonLinqExpression CreateLambdaExpression(string[] p, CommonLinqExpression body, Action<CommonLinqLambdaExpression>? action = null)
    {
        var expr = new CommonLinqExpression();
        var lmd = new CommonLinqLambdaExpression
        {
            Body = body
        };
        // Parameter names are appended after the body is set. Their order fixes which name binds
        // to which position when the lambda is built.
        lmd.Params.AddRange(p);

        expr.ExprLambda = lmd;
        if (action != null)
        {
            // The callback runs last and can still change Params or Body on the lambda that is
            // returned.
            action(lmd);
        }

        return expr;
    }

    /// <summary>
    /// Creates a method call expression where the target is an expression (string) and the argument is a lambda.
    /// For example: t => t.CreateRuleSet(u => u.UserId == 12 &amp;&amp; u.Age &gt; 18 &amp;&amp; u.FirstName == "John")
    /// </summary>
    /// <param name="Method">The method name.</param>
    /// <param name="target">A string expression representing the target (e.g., parameter name).</param>
    /// <param name="arg">The lambda expression as the method argument.</param>
    /// <param name="action">An optional callback to further configure the method call.</param>
    public static CommonLinqExpression CreateMethodCallLambdaExpression(string Method, string target, CommonLinqLambdaExpression arg, Action<CommonLinqMethodCallExpression>? action = null)
        => CreateMethodCallLambdaExpression(Method, new CommonLinqExpression()
        {
            ExprParam = target
        }, arg, action);

    /// <summary>
    /// Creates a method call expression where the target is a full expression and the argument is a lambda.
    /// </summary>
    /// <param name="Method">The method name.</param>
    /// <param name="target">The target expression.</param>
    /// <param name="arg">The lambda expression as the method argument.</param>
    /// <param name="action">An optional callback to further configure the method call.</param>
    public static CommonLinqExpression CreateMethodCallLambdaExpression(string Method, CommonLinqExpression target, CommonLinqLambdaExpression arg, Action<CommonLinqMethodCallExpression>? action = null)
        => CreateMethodCallExpression(Method, target, [new CommonLinqExpression { ExprLambda = arg }], action);
    /// <summary>
    /// Creates a method call expression.
    /// </summary>
    /// <param name="Method">The method name.</param>
    /// <param name="target">The target expression.</param>
    /// <param name="args">The method arguments as expressions.</param>
    /// <param name="action">An optional callback to further configure the method call.</param>
    public static CommonLinqExpression CreateMethodCallExpression(string Method, CommonLinqExpression target, CommonLinqExpression args, Action<CommonLinqMethodCallExpression>? action = null)
        => CreateMethodCallExpression(Method, target, [args], action);

    /// <summary>
    /// Creates a method call expression with arguments provided as string expressions.
    /// </summary>
    /// <param name="Method">The method name.</param>
    /// <param name="target">The target expression.</param>
    /// <param name="args">A string expression for a single argument (e.g., "x").</param>
    /// <param name="action">An optional callback to further configure the method call.</param>
    public static CommonLinqExpression CreateMethodCallExpression(string Method, CommonLinqExpression target, string args, Action<CommonLinqMethodCallExpression>? action = null)
        => CreateMethodCallExpression(Method, target, [new CommonLinqExpression {  ExprParam = args }], action);

    /// <summary>
    /// Creates a method call expression with target provided as a string expression.
    /// </summary>
    /// <param name="Method">The method name.</param>
    /// <param name="target">A string expression representing the target (e.g., parameter name).</param>
    /// <param name="args">A string expression for a single argument (e.g., "x").</param>
    /// <param name="action">An optional callback to further configure the method call.</param>
    public static CommonLinqExpression CreateMethodCallExpression(string Method, string target, CommonLinqExpression args, Action<CommonLinqMethodCallExpression>? action = null)
        => CreateMethodCallExpression(Method, new CommonLinqExpression()
        {
            ExprParam = target
        }, [args], action);

    /// <summary>
    /// Creates a method call expression where both target and arguments are provided as string expressions.
    /// </summary>
    /// <param name="Method">The method name.</param>
    /// <param name="target">A string expression representing the target (e.g., parameter name).</param>
    /// <param name="args">A string expression for a single argument (e.g., "x").</param>
    /// <param name="action">An optional callback to further configure the method call.</param>
    public static CommonLinqExpression CreateMethodCallExpression(string Method, string target, string args, Action<CommonLinqMethodCallExpression>? action = null)
        => CreateMethodCallExpression(Method, new CommonLinqExpression()
        {
            ExprParam = target
        }, [new CommonLinqExpression() { ExprParam = args }], action);
    /// <summary>
    /// Creates a method call expression with a target and an array of argument expressions.
    /// </summary>
    /// <param name="Method">The method name.</param>
    /// <param name="target">The target expression.</param>
    /// <param name="args">An array of argument expressions.</param>
    /// <param name="action">An optional callback to further configure the method call.</param>
    public static CommonLinqExpression CreateMethodCallExpression(string Method, CommonLinqExpression target, CommonLinqExpression[] args, Action<CommonLinqMethodCallExpression>? action = null)
    {
        // Every CreateMethodCallExpression overload ends here, so the Method, Target and Args
        // layout is decided in this one place.
        var expr = new CommonLinqExpression();
        var exprMethodCall = new CommonLinqMethodCallExpression
        {
            Method = Method,
            Target = target
        };
        // Args keep array order, which is the call's argument order. An empty array gives a call
        // with no arguments.
        exprMethodCall.Args.AddRange(args);

        expr.ExprMethodCall = exprMethodCall;

        if (action != null)
        {
            // The callback runs after Args is filled and can append or replace arguments on the
            // returned call.
            action(exprMethodCall);
        }

        return expr;
    }

    /// <summary>
    /// Creates a projection expression for an entity type, generating a record lambda with properties rules.
    /// For example, Entity { Id, Name, Age } could result in: x => new TProject { Id = x.Id, Name = x.Name, Age = x.Age }
    /// </summary>
    /// <typeparam name="TEntity">The entity type.</typeparam>
    /// <typeparam name="TProject">The projected type.</typeparam>
    /// <param name="param">The lambda parameter name for the entity.</param>
    /// <param name="action">An optional callback to configure projection mapping and nested lambda.</param>
    public static CommonLinqExpression CreateEntityProjectExpression<TEntity, TProject>(string param, Action<CommonLinqInitObjectExpression, CommonLinqLambdaExpression>? action = null)
    {
        // The result is a single-parameter lambda whose body is an object initializer for
        // TProject.
        var exprLambda = new CommonLinqExpression();
        var exprProjectLambda = new CommonLinqLambdaExpression();
        exprProjectLambda.Params.Add(param);

        // The projected type is recorded by its assembly-qualified name, so the message names the
        // type together with its assembly.
        var bodyInitObj = new CommonLinqInitObjectExpression()
        {
            ClrType = typeof(TProject).AssemblyQualifiedName!
        };

        // Only public instance properties of TProject are listed. Properties on TEntity play no
        // part in choosing the keys.
        var properties = typeof(TProject).GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.SetProperty);
        foreach (var property in properties)
        {
            // Default mapping is by identical name: for a property Age the entry is Age ->
            // ExprParam "Age". A later duplicate name overwrites the earlier entry in the map.
            bodyInitObj.RulesMap[property.Name] = new CommonLinqExpression()
            {
                ExprParam = property.Name ?? ""
            };
        }

        // The callback runs after the defaults are in place, so it can override, add or remove
        // RulesMap entries and rename or add lambda parameters.
        if (action != null) action(bodyInitObj, exprProjectLambda);

        // The body is assigned after the callback, so any Body the callback sets on the lambda is
        // always replaced by the init-object body.
        exprProjectLambda.Body = new CommonLinqExpression()
        {
            ExprInitObj = bodyInitObj
        };


        exprLambda.ExprLambda = exprProjectLambda;

        return exprLambda;

    }
}
