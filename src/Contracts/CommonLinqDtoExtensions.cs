/*
 * Builds a dataset's query expression by resolving its source first, then passing the result
 * through each transform in order, each step taking and returning the accumulated result.
 * Extension helpers reduce a field-or-expression holder to one expression.
 */
using BuildingBlocks.CommonLinq.Abstractions;

namespace BuildingBlocks.CommonLinq.Contracts;

public partial class CommonLinqMethodCallExpression : AbstractCommonLinqExpression, IHasCommonLinqMethodCallExpression;

public partial class CommonLinqQueryDatasetDefinition
{
    public async Task<CommonLinqQueryDatasetResult> BuildCommonLinqAsync(CommonLinqQueryDatasetOptions commonLinqQueryDatasetOptions, ICommonLinqExpressionBuilderContext context, int? outputDatasetTransformResult, CommonLinqQueryDatasetResult commonLinqQueryDatasetResult, CancellationToken cancellationToken)
    {
        commonLinqQueryDatasetResult = await Source.GetSourceExpressionAsync(commonLinqQueryDatasetOptions, context, commonLinqQueryDatasetResult, cancellationToken).ConfigureAwait(false);
        // The limit is an inclusive index: a value of 1 runs transforms 0 and 1, null runs all,
        // and a negative value runs none, so only the source result is returned.
        for (var i = 0; i < Transforms.Count && (!outputDatasetTransformResult.HasValue || i <= outputDatasetTransformResult.Value); i++)
        {
            commonLinqQueryDatasetResult = await Transforms[i].BuildExpressionAsync(commonLinqQueryDatasetOptions, context, commonLinqQueryDatasetResult, cancellationToken).ConfigureAwait(false);
        }

        return commonLinqQueryDatasetResult;
    }
}

public static class CommonLinqQueryDatasetDefinitionExtensions
{
    /// <summary>
    /// The null-forgiving operator only silences the warning; a holder with neither a field nor an
    /// expression still returns null.
    /// </summary>
    public static CommonLinqExpression GetRequiredCommonLinqExpression(this ICommonLinqHasFieldOrExpr o) => o.GetCommonLinqExpression()!;
    /// <summary>
    /// A field is wrapped as a parameter expression, while an expression is returned unchanged.
    /// </summary>
    public static CommonLinqExpression? GetCommonLinqExpression(this ICommonLinqHasFieldOrExpr o) => o.FieldTrueExprFalseNoneNull() switch
    {
        true => new CommonLinqExpression { ExprParam = o.Field },
        false => o.Expr,
        _ => null
    };
}
