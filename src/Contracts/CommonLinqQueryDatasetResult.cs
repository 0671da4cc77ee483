using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;

namespace BuildingBlocks.CommonLinq.Contracts;

public record CommonLinqQueryDatasetResult
{
    /// <summary>
    /// The constant is typed as IQueryable of the element type so expression nodes needing that
    /// type accept the null.
    /// </summary>
    internal static Expression NullQueryable(Type elementType) =>
        Expression.Constant(null, typeof(IQueryable<>).MakeGenericType(elementType));

    // A new expression, set or copied in with `with`, drops the delegate compiled from the old one.
    public required LambdaExpression CurrentExpression { get; set { field = value; _compiled = null; } }
    public required Expression ExpressionCurrentBody { get; set; }
    public required Type ElementType { get; set; }
    private Delegate? _compiled;
    /// <summary>
    /// Compiles on first call and caches the delegate until CurrentExpression changes; concurrent
    /// first callers may each compile, but all get the one stored delegate.
    /// </summary>
    public Delegate Compile() =>
        LazyInitializer.EnsureInitialized(ref _compiled, () => CurrentExpression.Compile());
}
