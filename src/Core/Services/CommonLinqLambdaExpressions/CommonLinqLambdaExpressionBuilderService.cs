using BuildingBlocks.CommonLinq.Abstractions;
using System.Linq.Expressions;

namespace BuildingBlocks.CommonLinq.Core.Services.CommonLinqLambdaExpressions;

/// <summary>
/// Built-in <see cref="ICommonLinqLambdaExpressionBuilderService"/>: resolves
/// every declared parameter from the scope registered by the enclosing
/// method-call op and builds the body against them. A parameter missing from
/// the scope (because no enclosing op provided it, e.g. a bare lambda
/// with no surrounding method call) fails fast.
/// <para>
/// The built <see cref="LambdaExpression"/> is what lands in the
/// method-call's argument slot, e.g.
/// <c>worlds.Select(x =&gt; x.Age).Where(p =&gt; p == 27)</c>.
/// </para>
/// </summary> 
public class CommonLinqLambdaExpressionBuilderService : AbstractCommonLinqExpressionBuilderService<IHasCommonLinqLambdaExpression>, ICommonLinqLambdaExpressionBuilderService
{

    public override bool CanBuildExpression(ICommonLinqExpressionBuilderContext context, IHasCommonLinqLambdaExpression args)
    {
        return true;
    }

    /// <summary>
    /// Lambda parameters are never created here. They are only looked up, so the same
    /// ParameterExpression instances the enclosing op registered end up in both the body and the
    /// signature.
    /// </summary>
    public override async Task<Expression> BuildExpressionAsync(ICommonLinqExpressionBuilderContext context, IHasCommonLinqLambdaExpression args, CancellationToken cancellationToken)
    {
        // A lambda with no parameters is rejected, because every lambda built here fills a
        // method-call argument that takes at least one element.
        if (args.Params.Count == 0)
        {
            throw new ArgumentException("Lambda must declare at least one parameter.", nameof(args));
        }

        // Resolve every declared parameter from the scope registered by the
        // enclosing method-call op. A missing parameter fails here, so a bare
        // lambda fails fast.
        var parameters = new List<ParameterExpression>(args.Params.Count);
        // Parameters keep their declared order, which fixes their position in the delegate's
        // signature.
        foreach (var parameter in args.Params)
        {
            if (!context.TryGetParameter(parameter, out var resolved))
            {
                throw new InvalidOperationException($"Lambda parameter '{parameter}' is not registered in the current scope. Lambdas can only be built as method-call arguments (Where, Sum, ...).");
            }
            parameters.Add(resolved);
        }

        // The body is built after the parameters are resolved, so references inside it bind to
        // those same scoped instances.
        var body = await args.Body.BuildExpressionAsync(context, cancellationToken).ConfigureAwait(false)
                   ?? throw new InvalidOperationException("Lambda body could not be built.");

        return System.Linq.Expressions.Expression.Lambda(body, parameters);
    }
}
