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

    public required LambdaExpression CurrentExpression { get; set; }
    public required Expression ExpressionCurrentBody { get; set; }
    public required Type ElementType { get; set; }
    private Delegate? _compiled;
    /// <summary>
    /// Compiles on first call and caches the delegate; concurrent first callers may each compile,
    /// but all get the one stored delegate.
    /// </summary>
    public Delegate Compile() =>
        LazyInitializer.EnsureInitialized(ref _compiled, () => CurrentExpression.Compile());
}
