/*
 * Adds a de-duplication step to the current query body. With no key fields it calls
 * Queryable.Distinct on whole elements. With key fields it calls Queryable.DistinctBy, and the key
 * selector is built while a parameter "x" of the element type is pushed on the context. A single
 * field is used directly as the key. Several fields are packed into a type generated by the
 * context, whose properties are set by a member-init expression.
 */
using BuildingBlocks.CommonLinq.Abstractions;
using BuildingBlocks.CommonLinq.Contracts;

using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

namespace BuildingBlocks.CommonLinq.Core.Services.CommonLinqQueryDatasetTransforms;

public class CommonLinqQueryDatasetDistinctTransformHandler : AbstractCommonLinqQueryDatasetTransformHandler
{
    public override CommonLinqQueryDatasetTransformDefinition.ValueOneofCase HandledCase => CommonLinqQueryDatasetTransformDefinition.ValueOneofCase.Distinct;

    public override async Task<CommonLinqQueryDatasetResult> BuildExpressionAsync(
        CommonLinqQueryDatasetTransformDefinition transformDefinition,
        CommonLinqQueryDatasetOptions commonLinqQueryDatasetOptions,
        ICommonLinqExpressionBuilderContext context,
        CommonLinqQueryDatasetResult currentExpression,
        CancellationToken cancellationToken)
    {
        var elementType = GetElementType(currentExpression);
        var distinctTransformDef = transformDefinition.Distinct;
        var body = currentExpression.ExpressionCurrentBody;
        // A null or empty field list makes this test false, so plain Distinct is used.
        if (distinctTransformDef.Fields?.Count > 0)
        {
            var parameter = Expression.Parameter(elementType, "x");
            using (context.PushParameter(parameter))
            {
                Expression distinctKeySelector;
                if (distinctTransformDef.Fields.Count == 1)
                {
                    distinctKeySelector = await distinctTransformDef.Fields[0].BuildExpressionAsync(context, cancellationToken).ConfigureAwait(false);
                }
                else
                {
                    var members = new List<(string, Expression)>();
                    foreach (var field in distinctTransformDef.Fields)
                    {
                        // Each property name comes from the field's position in the list; for
                        // example, three fields give P0, P1 and P2.
                        members.Add(($"P{distinctTransformDef.Fields.IndexOf(field)}", await field.BuildExpressionAsync(context, cancellationToken).ConfigureAwait(false)));
                    }
                    // The generated type's property names and types match the built members, so
                    // GetProperty finds each one when it is bound below.
                    var dynType = await context.GenerateTypeAsync(string.Empty, members.Select(m => (m.Item1, m.Item2.Type)).ToList(), cancellationToken).ConfigureAwait(false);
                    distinctKeySelector = Expression.MemberInit(
                        Expression.New(dynType),
                        members.Select(m => Expression.Bind(dynType.GetProperty(m.Item1), m.Item2)));
                }
                // The key lambda is quoted so it stays an expression tree for the query provider.
                // The type arguments [element, key type] pick the generic DistinctBy overload.
                body = Expression.Call(
                    typeof(Queryable),
                    "DistinctBy",
                    [elementType, distinctKeySelector.Type],
                    body,
                    Expression.Quote(Expression.Lambda(distinctKeySelector, parameter)));

                return CreateResult(context, body, elementType);
            }
        }
        else
        {
            // Without key fields, elements are compared by their own equality.
            body = Expression.Call(
                typeof(Queryable),
                "Distinct",
                [elementType],
                body);

            return CreateResult(context, body, elementType);
        }
    }
}
