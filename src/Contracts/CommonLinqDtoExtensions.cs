/*
 * Builds a dataset's query expression by resolving its source first, then passing the result
 * through each transform in order, each step taking and returning the accumulated result.
 * Extension helpers reduce a field-or-expression holder to one expression.
 */
using System.Linq.Expressions;
using BuildingBlocks.CommonLinq.Abstractions;

namespace BuildingBlocks.CommonLinq.Contracts;

public partial class CommonLinqMethodCallExpression : AbstractCommonLinqExpression, IHasCommonLinqMethodCallExpression;
public partial class CommonLinqInitObjectExpression : AbstractCommonLinqExpression, IHasCommonLinqInitObjectExpression;
public partial class CommonLinqExpressionCustomRuleV1 : AbstractCommonLinqExpression, IHasCommonLinqExpressionCustomRule;
public partial class CommonLinqExpressionCustomRuleAny : AbstractCommonLinqExpression, IHasCommonLinqExpressionCustomRuleAny;
public partial class CommonLinqConditionalExpression : AbstractCommonLinqExpression, IHasCommonLinqConditionalExpression;
public partial class CommonLinqLambdaExpression : AbstractCommonLinqExpression, IHasCommonLinqLambdaExpression;
public partial class CommonLinqExpressionRule : AbstractCommonLinqExpression, IHasCommonLinqExpressionRule, IHasCommonLinqExpressionOperation;
public partial class CommonLinqExpressionRules3 : AbstractCommonLinqExpression, IHasCommonLinqExpressionRules3, IHasCommonLinqExpressionOperation;
public partial class CommonLinqExpressionRules4 : AbstractCommonLinqExpression, IHasCommonLinqExpressionRules4, IHasCommonLinqExpressionOperation;
public partial class CommonLinqExpressionRules6 : AbstractCommonLinqExpression, IHasCommonLinqExpressionRules6, IHasCommonLinqExpressionOperation;
public partial class CommonLinqExpressionRules7 : AbstractCommonLinqExpression, IHasCommonLinqExpressionRules7, IHasCommonLinqExpressionOperation;
public partial class CommonLinqLeftRightRules : AbstractCommonLinqExpression, IHasCommonLinqLeftRightRules, IHasCommonLinqExpressionOperation;
public partial class CommonLinqQueryRequest : ICommonLinqQueryRequest;

public partial class CommonLinqQueryFieldOrExprWithAlias : ICommonLinqHasFieldOrExpr
{
    public bool? FieldTrueExprFalseNoneNull() => ValueCase switch
    {
        ValueOneofCase.Field => true,
        ValueOneofCase.Expr => false,
        _ => null,
    };
}

public partial class CommonLinqQueryDatasetOptions
{
    /// <summary>
    /// Builds the dataset named by OutputDatasetId, or the last dataset when it is unset, up to
    /// OutputDatasetTransformResult.
    /// </summary>
    public Task<CommonLinqQueryDatasetResult> BuildCommonLinqAsync(ICommonLinqExpressionBuilderContext context, CancellationToken cancellationToken)
    {
        var dataset = string.IsNullOrEmpty(OutputDatasetId) ? Datasets.Last() : Datasets.First(d => d.Id == OutputDatasetId);
        return dataset.BuildCommonLinqAsync(this, context, OutputDatasetTransformResult, null!, cancellationToken);
    }
}

public partial class CommonLinqQueryDatasetDefinitionSource
{
    /// <summary>
    /// A source path resolves as an ExprParam does, so the parameter it names counts as used; a
    /// dataset is built up to its TransformResult; a wrapped value is unpacked by its ClrType as
    /// a constant; an unset source hands on current. The body is always an IQueryable.
    /// </summary>
    public async Task<CommonLinqQueryDatasetResult> GetSourceExpressionAsync(CommonLinqQueryDatasetOptions options, ICommonLinqExpressionBuilderContext context, CommonLinqQueryDatasetResult current = null!, CancellationToken ct = default)
    {
        Expression? body;
        switch (ValueCase)
        {
            case ValueOneofCase.FromSource:
                body = await new CommonLinqExpression { ExprParam = FromSource }.BuildExpressionAsync(context, ct).ConfigureAwait(false);
                break;
            case ValueOneofCase.FromDataset:
                var dataset = options.Datasets.First(d => d.Id == FromDataset.Id);
                body = (await dataset.BuildCommonLinqAsync(options, context, FromDataset.TransformResult, current, ct).ConfigureAwait(false)).ExpressionCurrentBody;
                break;
            case ValueOneofCase.FromAny:
                if (!context.TryGetType(FromAny.ClrType, out var type))
                    throw new InvalidDataException($"Type not found {FromAny.ClrType}");
                var unpacked = FromAny.IsJson ? FromAny.TryUnpackJsonByType(type, out var value) : FromAny.TryUnpackMessageByType(type, out value);
                body = unpacked ? Expression.Constant(value, type) : throw new InvalidDataException($"Can't unpack {FromAny.ClrType}");
                break;
            default:
                return current;
        }

        var elementType = body!.Type.GetInterfaces().Append(body.Type)
            .First(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IEnumerable<>)).GetGenericArguments()[0];
        if (!typeof(IQueryable<>).MakeGenericType(elementType).IsAssignableFrom(body.Type))
            body = Expression.Call(typeof(Queryable), nameof(Queryable.AsQueryable), [elementType], body);

        return new CommonLinqQueryDatasetResult
        {
            CurrentExpression = Expression.Lambda(body, context.UsedParametersExpression),
            ExpressionCurrentBody = body,
            ElementType = elementType,
        };
    }
}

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
    public static CommonLinqExpression GetRequiredCommonLinqExpression(this ICommonLinqHasFieldOrExpr holder) => holder.GetCommonLinqExpression()!;
    /// <summary>
    /// A field is wrapped as a parameter expression, while an expression is returned unchanged.
    /// </summary>
    public static CommonLinqExpression? GetCommonLinqExpression(this ICommonLinqHasFieldOrExpr holder) => holder.FieldTrueExprFalseNoneNull() switch
    {
        true => new CommonLinqExpression { ExprParam = holder.Field },
        false => holder.Expr,
        _ => null
    };
    /// <summary>
    /// Builds the field or the expression the holder carries.
    /// </summary>
    public static Task<Expression?> BuildExpressionAsync(this ICommonLinqHasFieldOrExpr holder, ICommonLinqExpressionBuilderContext context, CancellationToken cancellationToken)
        => holder.GetRequiredCommonLinqExpression().BuildExpressionAsync(context, cancellationToken);
}
