// The library's one short example: a dataset query over an in-memory list, then one expression
// built with CommonLinqExpressionBuilder, compiled and run.
using System.Collections;
using System.Linq.Expressions;
using BuildingBlocks.CommonLinq;
using BuildingBlocks.CommonLinq.Abstractions;
using BuildingBlocks.CommonLinq.Contracts;
using BuildingBlocks.CommonLinq.Core.Services;
using Microsoft.Extensions.DependencyInjection;

// Five orders feed both parts. With the filter Amount >= 20, Eve's 15 drops out. EU is left with 2
// orders totalling 120 + 40 = 160, and US with 2 totalling 80 + 300 = 380, so US sorts first.
List<Order> orders =
[
    new("Ann", "EU", 120m), new("Bob", "US", 80m), new("Cid", "EU", 40m), new("Dee", "US", 300m), new("Eve", "EU", 15m),
];
var services = new ServiceCollection().AddCommonLinqExpression().BuildServiceProvider();
// This static property is set before the build is awaited, and every later reader in the process
// sees the new value. The name "orders" matches the dataset's FromSource. The lambda ignores its
// argument and returns the in-memory list.
NulledCommonLinqDatasetBuilderService.DefaultParameterExpressions =
    [new("orders", typeof(List<Order>), _ => Task.FromResult<object>(orders))];

// orders.Where(o => o.Amount >= 20).GroupBy(o => o.Region) with count and sum, sorted by the sum, descending.
var dataset = new CommonLinqQueryDatasetDefinition { Id = "totals", Source = new() { FromSource = "orders" } };
dataset.Transforms.Add(new CommonLinqQueryDatasetTransformDefinition
{
    Filter = CommonLinqExpressionBuilder.CreateRuleSetOperationForExprRules(">=", [new() { ExprParam = "Amount" }, new() { ExprInt32 = 20 }]),
});
var group = new CommonLinqQueryDatasetTransformDefinitionGroup();
group.Keys.Add(new CommonLinqQueryFieldOrExprWithAlias { Field = "Region", Alias = "Region" });
group.Aggregates.Add(new CommonLinqQueryDatasetTransformDefinitionGroupAggregateField { Op = "count", As = "Orders" });
group.Aggregates.Add(new CommonLinqQueryDatasetTransformDefinitionGroupAggregateField { Op = "sum", As = "Total", Field = "Amount" });
// Transforms are added in the order filter, group, sort. The sort field Total exists only as the
// alias that the group gives the sum.
dataset.Transforms.Add(new CommonLinqQueryDatasetTransformDefinition { Group = group });
var sort = new CommonLinqQueryDatasetTransformDefinitionSort();
sort.Fields.Add(new CommonLinqQuerySortField { Field = "Total", Descending = true });
dataset.Transforms.Add(new CommonLinqQueryDatasetTransformDefinition { Sort = sort });
var request = new CommonLinqQueryRequest { DatasetOptions = new() };
request.DatasetOptions.Datasets.Add(dataset);

// BuildAsync returns object, so the result is cast to the non-generic IEnumerable. Each row is
// printed by reflecting over its public properties, so no row type is needed at compile time.
var rows = (IEnumerable)await services.GetRequiredService<ICommonLinqDatasetBuilderService>().BuildAsync(request, default);
foreach (var row in rows)
    Console.WriteLine(string.Join(", ", row.GetType().GetProperties().Select(p => $"{p.Name} = {p.GetValue(row)}")));

// amounts.Where(a => a > 50), built against a context holding the constant "amounts".
var where = CommonLinqExpressionBuilder.CreateMethodCallLambdaExpression("WHERE", "amounts",
    CommonLinqExpressionBuilder.CreateLambdaExpressionInstance("a",
        CommonLinqExpressionBuilder.CreateRuleSetOperationForExprRules(">", [new() { ExprParam = "a" }, new() { ExprDecimal = "50" }])));
var context = new CommonLinqExpressionBuilderContext(services, [],
    new() { ["amounts"] = Expression.Constant(orders.Select(o => o.Amount).ToList()) }, null!, null!);
var body = await where.BuildExpressionAsync(context, default);
// The lambda takes no parameters because its source is a constant in the context. Of the five
// amounts, it yields 120, 80 and 300.
var large = Expression.Lambda<Func<IEnumerable<decimal>>>(body!).Compile()();
Console.WriteLine("Amounts above 50: " + string.Join(", ", large));

public record Order(string Customer, string Region, decimal Amount);
