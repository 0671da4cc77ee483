using BuildingBlocks.CommonLinq.Abstractions;
using BuildingBlocks.CommonLinq.Contracts;
using System;
using System.Linq.Expressions;

namespace BuildingBlocks.CommonLinq.Core.Services;

/// <summary>
/// Base class for services that build a <see cref="Expression"/> from a
/// <typeparamref name="TArgs"/> payload (typically one of the partial classes generated
/// for the CommonLINQ proto messages, e.g. <see cref="CommonLinqExpressionRuleSet"/> or
/// <see cref="CommonLinqExpressionCaseWhen"/>).
/// </summary>
/// <typeparam name="TArgs">The payload type this service builds from, e.g.
/// <c>CommonLinqExpressionRuleSet</c>.</typeparam>
public abstract class AbstractCommonLinqExpressionBuilderService<TArgs> : AbstractCommonLinqExpressionBuilderService
{
    /// <summary>
    /// Builds the expression from the <paramref name="args"/> payload using the supplied
    /// build context.
    /// </summary>
    public abstract Task<Expression> BuildExpressionAsync(ICommonLinqExpressionBuilderContext context, TArgs args, CancellationToken cancellationToken);

    /// <summary>
    /// Whether this service recognizes <paramref name="args"/> as a payload it can build.
    /// </summary>
    public abstract bool CanBuildExpression(ICommonLinqExpressionBuilderContext context, TArgs args);

    /// <summary>
    /// Whether a (queryable) <paramref name="target"/> expression should be dispatched to the
    /// queryable (<see cref="System.Linq.Queryable"/>) method set rather than the in-memory
    /// (<see cref="System.Linq.Enumerable"/>) one.
    /// </summary>
    /// <remarks>
    /// Decided from the target's CLR type.
    /// </remarks>
    protected static bool IsQueryableTarget(Expression target) => typeof(IQueryable).IsAssignableFrom(target.Type);

    /// <summary>
    /// Returns the element type of a collection type — for arrays this is the array's element
    /// type, for everything else the generic type argument of <c>IEnumerable&lt;T&gt;</c>.
    /// </summary>
    protected static Type? GetElementType(Type collectionType)
    {
        // Arrays are checked first because their element type comes straight from the array type.
        // For int[] this is int.
        if (collectionType.IsArray) return collectionType.GetElementType();
        // IEnumerable<T> does not list itself among its interfaces, so a declared type of exactly
        // IEnumerable<T> has to be matched directly.
        if (collectionType.IsGenericType && collectionType.GetGenericTypeDefinition() == typeof(IEnumerable<>))
            return collectionType.GetGenericArguments()[0];
        // A declared type of exactly IQueryable<T> is matched directly and gives T without
        // scanning its interfaces.
        if (collectionType.IsGenericType && collectionType.GetGenericTypeDefinition() == typeof(IQueryable<>))
            return collectionType.GetGenericArguments()[0];
        // Otherwise the first IEnumerable<> interface found decides. A Dictionary<K,V> yields
        // KeyValuePair<K,V>, and string yields char. A type with no such interface returns null.
        return collectionType.GetInterfaces().FirstOrDefault(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IEnumerable<>))?.GetGenericArguments()[0];
    }

    /// <summary>
    /// Resolves the LINQ method holder type (<see cref="System.Linq.Queryable"/> vs
    /// <see cref="System.Linq.Enumerable"/>) for the queryable-vs-not choice.
    /// </summary>
    protected static Type GetMethodsType(bool isQueryable) => isQueryable ? typeof(Queryable) : typeof(Enumerable);

    /// <summary>
    /// Returns the lambda as-is for an in-memory call, or quoted when the call is dispatched
    /// to <see cref="Queryable"/>.
    /// </summary>
    protected static Expression PrepareLambdaArgument(LambdaExpression lambda, bool isQueryable)
        => isQueryable ? Expression.Quote(lambda) : lambda;

    /// <summary>
    /// Builds the lambda expression at <paramref name="args"/>.<c>Args[<paramref name="index"/>]</c>
    /// with declared parameter types <paramref name="paramTypes"/>, pushing one <c>ParameterExpression</c>
    /// per parameter so the lambda body builds against them.
    /// </summary>
    protected static async Task<LambdaExpression> BuildLambdaArgumentAsync(ICommonLinqExpressionBuilderContext context, IHasCommonLinqMethodCallExpression args, Type[] paramTypes, int index = 0, CancellationToken cancellationToken = default)
    {
        // The index is range-checked before Args is indexed, so a missing argument and a
        // non-lambda argument both give the same ArgumentException.
        if (args.Args.Count <= index || args.Args[index].ValueCase != CommonLinqExpression.ValueOneofCase.ExprLambda)
            throw new ArgumentException($"Method '{args.Method}' argument must be a lambda expression.", nameof(args));

        var lambda = args.Args[index].ExprLambda;
        // The declared arity must match exactly. For example, a Where predicate needs one
        // parameter type, and a two-name lambda is rejected before anything is pushed.
        if (lambda.Params.Count != paramTypes.Length)
            throw new ArgumentException($"Method '{args.Method}' lambda expects {paramTypes.Length} parameter(s), got {lambda.Params.Count}.", nameof(args));

        // Each parameter is pushed onto the context before the body is built, so names in the body
        // resolve to these typed ParameterExpressions.
        var scopes = new List<IDisposable>(paramTypes.Length);
        try
        {
            // Parameters are pushed in declaration order, pairing paramTypes[i] with
            // lambda.Params[i].
            for (var i = 0; i < paramTypes.Length; i++)
                scopes.Add(context.PushParameter(Expression.Parameter(paramTypes[i], lambda.Params[i])));

            var built = await args.Args[index].BuildExpressionAsync(context, cancellationToken).ConfigureAwait(false);
            // The argument was checked to be an ExprLambda message, but what the built expression
            // turns out to be is checked again here.
            return built as LambdaExpression ?? throw new ArgumentException($"Method '{args.Method}' argument must be a lambda expression.", nameof(args));
        }
        finally
        {
            // Scopes are disposed in reverse push order, even when the build throws or is
            // cancelled. A failure part-way through pushing pops only the scopes already added.
            for (var i = scopes.Count - 1; i >= 0; i--) scopes[i].Dispose();
        }
    }

    /// <summary>
    /// Rejects predicates whose body does not produce bool, such as x =&gt; x.Age, before a
    /// bool-typed LINQ method is called with them.
    /// </summary>
    protected static void EnsureBoolPredicate(LambdaExpression lambda, string method)
    {
        if (lambda.ReturnType != typeof(bool))
            throw new ArgumentException($"Method '{method}' lambda must return bool, got '{lambda.ReturnType}'.");
    }
}
