using BuildingBlocks.CommonLinq.Abstractions;

namespace BuildingBlocks.CommonLinq.Contracts;

public partial class CommonLinqExpressionRuleSet : AbstractCommonLinqExpression,
    IHasCommonLinqExpressionRuleSet, IHasCommonLinqExpressionOperation
{
    /// <summary>
    /// Appends the given expressions in argument order after any existing rules and returns this
    /// instance so calls can be chained. An empty argument list leaves the rule set unchanged.
    /// </summary>
    public CommonLinqExpressionRuleSet AddCommonLinqExpressions(
        params CommonLinqExpression[] rule)
    {
        Rules.AddRange(rule);
        return this;
    }


    /// <summary>
    /// Creates a new instance of <see cref="CommonLinqExpressionRuleSet"/> for expression evaluation, initializing
    /// it with the specified operation and a set of rule expressions.
    /// </summary>
    /// <param name="op">The operation to be performed by the rule set.
    /// Cannot be null.</param>
    /// <param name="rules">An array of expression strings that define the rules for the operation.
    /// Each string is added as a parameter expression.</param>
    /// <returns>A configured instance of <see cref="CommonLinqExpressionRuleSet"/> containing the specified operation
    /// and rule expressions.</returns>
    public static CommonLinqExpressionRuleSet CreateOperationExpressionForExprParams(
        string op, params string[] rules)
    {
        // The new rule set is standalone. Unlike AddOperationRuleSet, it is not attached to any
        // parent, so the caller must add it to a tree explicitly.
        var result = new CommonLinqExpressionRuleSet
        {
            Op = op,
        };
        // Each string becomes a separate parameter expression, in the same order as given. For
        // example, op "and" with rules "a", "b" yields a rule set holding two ExprParam
        // expressions, "a" then "b".
        result.Rules.AddRange(rules.Select(f => new CommonLinqExpression
        {
            ExprParam = f
        }));
        return result;
    }

    /// <summary>
    /// Adds an operation rule set to the collection, defining a rule that includes the specified operation and
    /// optional action.
    /// </summary>
    /// <param name="op">The operation to apply as part of the rule set.</param>
    /// <param name="action">An optional action to execute on the newly created <see
    /// cref="CommonLinqExpressionRuleSet"/>. If provided, the action is performed after the rule set is added.</param>
    /// <returns>A reference to this <see cref="CommonLinqExpressionRuleSet"/> instance, allowing for method chaining.</returns>
    public CommonLinqExpressionRuleSet AddOperationRuleSet(
        string op, Action<CommonLinqExpressionRuleSet>? action = null)
    {
        // Delegates with an empty rule array, so the nested rule set starts with no rules and is
        // filled only through the action.
        return AddOperationRuleSet(op, [], action);
    }

    /// <summary>
    /// Adds an operation rule set to the collection and initializes it with the specified operation and rules.
    /// </summary>
    /// <remarks>If an action delegate is provided, it is invoked with the newly created rule set after
    /// it has been added. This allows for further customization or configuration of the rule set.</remarks>
    /// <param name="op">The operation to be associated with the rule set. This determines how the rule set will be processed.
    /// Cannot be null.</param>
    /// <param name="rules">An array of string expressions that define the rules to be included in the operation rule set.
    /// Each string is converted to a CommonLinqExpression.</param>
    /// <param name="action">An optional delegate to perform additional configuration on the newly created operation rule set. If
    /// specified, the action is invoked after the rule set is added.</param>
    /// <returns>The current CommonLinqExpressionRuleSet instance, allowing for method chaining.</returns>
    public CommonLinqExpressionRuleSet AddOperationRuleSet(
        string op, string[] rules, Action<CommonLinqExpressionRuleSet>? action = null)
    {
        // The child rule set carries only the operation here. Its rules are added next, before it
        // is wrapped and attached to this parent.
        var item = new CommonLinqExpressionRuleSet
        {
            Op = op,
        };
        item.Rules.AddRange(rules
            .Select(f => new CommonLinqExpression
            {
                ExprParam = f
            }));
        // The child is wrapped in an expression whose rule-set case is set, and it is appended as
        // the last rule of this parent.
        Rules.Add(new CommonLinqExpression
        {
            ExprRuleSet = item
        });
        // The action runs after the child is attached, so rules it adds land inside the child
        // already stored in this parent. The parent is what gets returned, so chaining continues
        // at the outer level.
        if (action != null)
        {
            action(item);
        }
        return this;
    }

    /// <summary>
    /// Adds a method call expression to the current rule set, representing an invocation of the specified method on
    /// the target with the given argument.
    /// </summary>
    /// <param name="method">The name of the method to call as part of the expression.</param>
    /// <param name="target">The target of the method call, typically an object reference or variable to which the method is applied.</param>
    /// <param name="args">The argument to pass to the method call, added as a parameter expression.</param>
    /// <param name="action">An optional action to further configure the method call expression. If provided, this action is invoked
    /// with the constructed <see cref="CommonLinqMethodCallExpression"/> after it is added to the rule set.</param>
    /// <returns>The current <see cref="CommonLinqExpressionRuleSet"/> instance with the method call expression added.</returns>
    public CommonLinqExpressionRuleSet AddMethodCallExpression(
        string method, CommonLinqExpression target, string args, Action<CommonLinqMethodCallExpression>? action = null)
    {
        // The single string argument is wrapped as a one-element argument list of parameter
        // expressions before delegating to the array overload.
        return AddMethodCallExpression(method, target, [
            new CommonLinqExpression
            {
                ExprParam = args
            },
        ], action);
    }
    /// <summary>
    /// Adds a method call expression to the rule set using the specified method name, target, arguments, and optional
    /// action.
    /// </summary>
    /// <param name="method">The name of the method to invoke. This value is used to create the method call expression.</param>
    /// <param name="target">The target of the method call, typically an object reference or variable to which the method is applied.</param>
    /// <param name="args">The arguments to pass to the method call.</param>
    /// <param name="action">An optional delegate to further customize the constructed method call expression. If specified, this action
    /// is invoked after the expression is added to the rule set.</param>
    /// <returns>A reference to this <see cref="CommonLinqExpressionRuleSet"/> instance, allowing for method chaining.</returns>
    public CommonLinqExpressionRuleSet AddMethodCallExpression(
        string method, string target, string args, Action<CommonLinqMethodCallExpression>? action = null)
    {
        // Both the target and the single argument are plain strings, so each is wrapped as its own
        // parameter expression.
        return AddMethodCallExpression(method, new CommonLinqExpression
        {
            ExprParam = target
        }, [
            new CommonLinqExpression
            {
                ExprParam = args
            },
        ], action);
    }
    /// <summary>
    /// Adds a method call expression to the rule set, representing a call to the specified method on the target with
    /// the given arguments.
    /// </summary>
    /// <param name="method">The name of the method to invoke on the target.</param>
    /// <param name="target">The target of the method call, typically an object reference or variable to which the method is applied.</param>
    /// <param name="args">The arguments to pass to the method call.</param>
    /// <param name="action">An optional action that receives the constructed method call expression for further customization after it is
    /// added to the rule set.</param>
    /// <returns>A reference to this <see cref="CommonLinqExpressionRuleSet"/> instance, allowing for method chaining.</returns>
    public CommonLinqExpressionRuleSet AddMethodCallExpression(
        string method, string target, CommonLinqExpression args, Action<CommonLinqMethodCallExpression>? action = null)
    {
        // Only the target string is wrapped. The argument expression is passed through as given,
        // as the sole element of the argument list.
        return AddMethodCallExpression(method, new CommonLinqExpression
        {
            ExprParam = target
        }, [
            args
        ], action);
    }
    /// <summary>
    /// Adds a method call expression to the current rule set, representing the invocation of the
    /// specified method on the given target with the provided argument.
    /// </summary>
    /// <param name="method">The name of the method to invoke.</param>
    /// <param name="target">The target of the method call, typically an object or member access expression representing the instance
    /// or context on which the method is invoked.</param>
    /// <param name="args">The argument expression to pass to the method call.</param>
    /// <param name="action">An optional action that receives the constructed method call expression for further customization or
    /// inspection.</param>
    /// <returns>A reference to this rule set instance, allowing for method chaining.</returns>
    public CommonLinqExpressionRuleSet AddMethodCallExpression(
        string method, CommonLinqExpression target, CommonLinqExpression args, Action<CommonLinqMethodCallExpression>? action = null)
    {
        // The single argument expression becomes a one-element argument list. All method call
        // overloads end up in the array overload.
        return AddMethodCallExpression(method, target, [
            args
        ], action);
    }
    /// <summary>
    /// Adds a method call expression to the current rule set, representing a call to the specified method on the target
    /// object with the provided arguments.
    /// </summary>
    /// <remarks>Use this method to construct composite expression rules that include method invocations, which
    /// can be evaluated as part of the expression rule set.</remarks>
    /// <param name="method">The name of the method to invoke as part of the expression rule.</param>
    /// <param name="target">The expression representing the target object or context on which the method is called.</param>
    /// <param name="args">The array of expressions representing the arguments to pass to the method call.</param>
    /// <param name="action">An optional action to customize the constructed method call expression after it is added to the rule set.
    /// If not specified, the method call expression is added without additional configuration.</param>
    /// <returns>The current rule set instance, with the method call expression added as a rule.</returns>
    public CommonLinqExpressionRuleSet AddMethodCallExpression(
        string method, CommonLinqExpression target, CommonLinqExpression[] args, Action<CommonLinqMethodCallExpression>? action = null)
    {
        // Arguments keep the order of the array, and an empty array produces a call with no
        // arguments.
        var item = new CommonLinqMethodCallExpression
        {
            Method = method,
            Target = target,
        };
        item.Args.AddRange(args);
        // The method call is wrapped in an expression whose method-call case is set, and it is
        // appended after the existing rules.
        Rules.Add(new CommonLinqExpression
        {
            ExprMethodCall = item
        });
        // The action is invoked after the call is attached, so it configures the stored method
        // call expression. It does not affect which instance is returned; the rule set is returned
        // for chaining.
        if (action != null)
        {
            action(item);
        }
        return this;
    }
}
