/*
 * Builds the membership tests value IN list and value NOT IN list as calls to Contains. The first
 * operand rule is the value. The remaining operands are either one collection expression used as
 * the list or several scalars gathered into a new array. Operands are aligned by direct
 * conversion, then through the underlying type of a nullable target. NIN wraps the finished call
 * in Not.
 */
using System.Linq.Expressions;

using BuildingBlocks.CommonLinq.Abstractions;

using BuildingBlocks.CommonLinq.Contracts;

namespace BuildingBlocks.CommonLinq.Core.Services.CommonLinqExpressionOperations;

public class CommonLinqExpressionOperationLogicalInComparisonRulesBuilderService
    : AbstractCommonLinqExpressionOperationRulesBuilderService
{
    /// <summary>
    /// A null or empty mapped op means this builder declines the operation.
    /// </summary>
    public override bool CanBuildExpression(
            ICommonLinqExpressionBuilderContext context,
            IHasCommonLinqExpressionOperation args)
        => !string.IsNullOrEmpty(
            AbstractCommonLinqExpressionBuilderService.SupportedLogicalInComparisonRuleOps.OP_MAP(args.Op));

    public override async Task<Expression> BuildExpressionAsync(
            ICommonLinqExpressionBuilderContext context,
            IHasCommonLinqExpressionOperation args,
            CancellationToken cancellationToken)
    {
        var rules = args.GetCommonLinqExpressionRules();

        // This also rejects the empty list returned when the operation matches none of the known
        // rule shapes.
        if (rules == null || rules.Count == 0) throw new ArgumentException("rules can't be null");

        var exprRules = new List<Expression>();

        foreach (var rule in rules.ToList())
        {
            exprRules.Add(
                await rule
                    .BuildExpressionAsync(context, cancellationToken)
                    .ConfigureAwait(false));
        }

        var mappedOp = AbstractCommonLinqExpressionBuilderService.SupportedLogicalInComparisonRuleOps
            .OP_MAP(args.Op);

        return mappedOp switch
        {
            "IN"  => BuildInComparison(args.Op, exprRules, negate: false),
            "NIN" => BuildInComparison(args.Op, exprRules, negate: true),
            _ => throw
                new ArgumentOutOfRangeException(
                    nameof(args), "SUPPORTED COMPARISON OP ONLY (IN, NIN)")
        };
    }

    /// <summary>
    /// Membership test: <c>value IN (v1, v2, ...)</c> is rewritten as
    /// <c>[v1, v2, ...].Contains(value)</c>.
    ///
    /// When the right-hand side is a single, non-string collection, it's used as the
    /// list directly and the value is aligned to the list's element type; an
    /// <see cref="IQueryable"/> list uses
    /// <see cref="Queryable.Contains{TSource}(IQueryable{TSource}, TSource)"/>, any other
    /// <see cref="Enumerable.Contains{TSource}(IEnumerable{TSource}, TSource)"/>.
    /// Otherwise the remaining operands are aligned to the value's type and gathered with
    /// <see cref="Expression.NewArrayInit(System.Type, Expression[])"/>.
    /// </summary>
    private static Expression BuildInComparison(
            string originalOp,
            List<Expression> exprRules,
            bool negate)
    {
        // The value plus at least one candidate are required.
        if (exprRules.Count < 2)
            throw
                new ArgumentException(
                    $"Comparison '{originalOp}' requires at least 2 operands, got {exprRules.Count}.");

        var value = exprRules[0];
        Expression? contains = null;

        // A string implements IEnumerable<char>, so it is excluded here. A lone string operand
        // stays a single candidate rather than a sequence of characters.
        if (exprRules.Count == 2 && exprRules[1].Type != typeof(string))
        {
            var elementType = GetElementType(exprRules[1].Type);
            // A null element type means the second operand is not a collection. It then falls
            // through to the array path as a one-element list.
            if (elementType is not null)
            {
                var list = exprRules[1];
                var containsProvider = typeof(IQueryable).IsAssignableFrom(list.Type)
                    ? typeof(Queryable)
                    : typeof(Enumerable);

                // Here the value is converted, not the list, so it must convert to the list's
                // element type or AlignOperand throws.
                contains = Expression.Call(
                    containsProvider,
                    nameof(Enumerable.Contains),
                    [elementType],
                    list,
                    AlignOperand(value, elementType, originalOp));
            }
        }

        if (contains is null)
        {
            // Example: x IN (1, 2, 3) with x an int gives operands [x, 1, 2, 3]. The three
            // candidates are aligned to int, and the call becomes new int[] { 1, 2, 3
            // }.Contains(x).
            var aligned = exprRules.Skip(1)
                .Select(e => AlignOperand(e, value.Type, originalOp))
                .ToArray();

            var listExpression = Expression.NewArrayInit(value.Type, aligned);
            contains = Expression.Call(
                typeof(Enumerable),
                nameof(Enumerable.Contains),
                [value.Type],
                listExpression,
                value);
        }

        // NIN negates the whole Contains call, so a value absent from the list yields true.
        return negate ? Expression.Not(contains) : contains;
    }

    private static Expression AlignOperand(
            Expression operand,
            Type targetType,
            string op)
    {
        // Unlike the binary comparison, which tries both directions, alignment here converts only
        // toward the target type and throws when that fails.
        if (!TryAlignOperand(operand, targetType, out var aligned))
        {
            throw
                new InvalidOperationException(
                    $"Comparison '{op}': can't align '{operand.Type}' to '{targetType}'.");
        }

        return aligned;
    }

    private static bool TryAlignOperand(Expression operand, Type targetType, out Expression aligned)
    {
        if (AbstractCommonLinqExpressionBuilderService.TryConvertArgument(
                    operand, targetType, out aligned, out _))
        {
            return true;
        }

        // A nullable target gets a second try through its underlying type, for example via int
        // followed by a Convert to int?.
        var underlying = Nullable.GetUnderlyingType(targetType);
        if (underlying is not null &&
            AbstractCommonLinqExpressionBuilderService.TryConvertArgument(
                    operand, underlying, out var underlyingExpr, out _))
        {
            aligned = Expression.Convert(underlyingExpr, targetType);
            return true;
        }

        aligned = operand;
        return false;
    }
}
