/*
 * Runs query requests end to end through the dataset builder taken from the service provider,
 * against five fixed orders and three customers, and checks the rows each transform kind produces.
 * The static helpers turn short arguments into protobuf transform definitions. RunAsync installs
 * the two named sources, serializes and reparses the request so only what survives protobuf
 * reaches the builder, then materializes the result. IdsAsync reads rows as Order ids, while
 * RowsAsync flattens any row into a name=value string; the latter is how runtime-typed
 * projections, groups and joins are compared.
 */
using System.Collections;
using System.Linq.Expressions;
using BuildingBlocks.CommonLinq.Abstractions;
using BuildingBlocks.CommonLinq.Contracts;
using BuildingBlocks.CommonLinq.Core.Services;
using Microsoft.Extensions.DependencyInjection;
using static BuildingBlocks.CommonLinq.Tests.TestSupport;

namespace BuildingBlocks.CommonLinq.Tests;

public class Order
{
    public int Id { get; set; }
    public string Customer { get; set; } = "";
    public string Region { get; set; } = "";
    public decimal Amount { get; set; }
    public int Qty { get; set; }
    /// <summary>
    /// Order 3 never sets Lines, so its default empty list contributes nothing when Lines is
    /// unwound.
    /// </summary>
    public List<string> Lines { get; set; } = [];
}

/// <summary>
/// Joined on Name against Order.Customer. Dee has no customer, so an inner join drops order 5 and a
/// left join keeps it with empty customer columns.
/// </summary>
public class Customer
{
    public string Name { get; set; } = "";
    public string Country { get; set; } = "";
    public int Since { get; set; }
}

/// <summary>
/// Target of the named projection; the RulesMap keys Customer and Total must match these property
/// names.
/// </summary>
public class OrderCard
{
    public string Customer { get; set; } = "";
    public decimal Total { get; set; }
}

public class DatasetQueryTests
{
    /// <summary>
    /// EU holds ids 1, 3 and 5, US holds ids 2 and 4, and the amounts sum to 85. Ann appears twice,
    /// and ids 2 and 4 tie on Amount 20 and Qty 1; the sort and distinct cases rely on these
    /// repeats.
    /// </summary>
    private static readonly List<Order> Orders =
    [
        new() { Id = 1, Customer = "Ann", Region = "EU", Amount = 10, Qty = 2, Lines = ["a", "b"] },
        new() { Id = 2, Customer = "Bob", Region = "US", Amount = 20, Qty = 1, Lines = ["c"] },
        new() { Id = 3, Customer = "Ann", Region = "EU", Amount = 30, Qty = 3 },
        new() { Id = 4, Customer = "Cid", Region = "US", Amount = 20, Qty = 1, Lines = ["d"] },
        new() { Id = 5, Customer = "Dee", Region = "EU", Amount = 5, Qty = 4, Lines = ["e", "f"] },
    ];

    /// <summary>
    /// Declared as IEnumerable&lt;Customer&gt; to match the parameter type registered for it in
    /// RunAsync.
    /// </summary>
    private static readonly IEnumerable<Customer> Customers = 
        [new() { Name = "Ann", Country = "NO", Since = 2001 }, new() { Name = "Bob", Country = "UK", Since = 2002 }, new() { Name = "Cid", Country = "SE", Since = 2003 }];

    private static CommonLinqQueryDatasetDefinition Dataset(string id, CommonLinqQueryDatasetDefinitionSource source, params CommonLinqQueryDatasetTransformDefinition[] transforms)
    {
        var dataset = new CommonLinqQueryDatasetDefinition { Id = id, Source = source };
        dataset.Transforms.AddRange(transforms);
        return dataset;
    }

    /// <summary>
    /// "orders" is the name under which RunAsync registers the Orders list.
    /// </summary>
    private static CommonLinqQueryDatasetDefinitionSource FromOrders => new() { FromSource = "orders" };

    /// <summary>
    /// No OutputDatasetId is set. As the output checks show, the last dataset is then returned.
    /// </summary>
    private static CommonLinqQueryRequest Request(params CommonLinqQueryDatasetDefinition[] datasets)
    {
        var request = new CommonLinqQueryRequest { DatasetOptions = new() };
        request.DatasetOptions.Datasets.AddRange(datasets);
        return request;
    }

    private static CommonLinqQueryRequest Request(params CommonLinqQueryDatasetTransformDefinition[] transforms) =>
        Request(Dataset("main", FromOrders, transforms));

    /// <summary>Runs the request as a caller does, with the orders and customers as parameters.</summary>
    private static async Task<List<object>> RunAsync(CommonLinqQueryRequest request)
    {
        // Static, so it is overwritten on each run before the builder is resolved. Both factories
        // ignore their argument and return the shared lists.
        NulledCommonLinqDatasetBuilderService.DefaultParameterExpressions =
        [
            new("orders", typeof(List<Order>), _ => Task.FromResult<object>(Orders)),
            new("customers", typeof(IEnumerable<Customer>), _ => Task.FromResult<object>(Customers)),
        ];
        var builder = Services().GetRequiredService<ICommonLinqDatasetBuilderService>();
        // Passing the request through bytes drops anything the contract cannot carry, as it would
        // for a real caller.
        var parsed = CommonLinqQueryRequest.Parser.ParseFrom(Google.Protobuf.MessageExtensions.ToByteArray(request));
        return ((IEnumerable)await builder.BuildAsync(parsed, default)).Cast<object>().ToList();
    }

    private static async Task<List<int>> IdsAsync(CommonLinqQueryRequest request) => (await RunAsync(request)).Cast<Order>().Select(o => o.Id).ToList();

    /// <summary>Each row as "Name=value,..." in property order.</summary>
    private static async Task<List<string>> RowsAsync(CommonLinqQueryRequest request) =>
        (await RunAsync(request)).Select(row => string.Join(",", row.GetType().GetProperties().Select(p => $"{p.Name}={p.GetValue(row)}"))).ToList();

    private static CommonLinqQueryDatasetTransformDefinition Filter(CommonLinqExpression predicate) => new() { Filter = predicate };

    private static CommonLinqQueryDatasetTransformDefinition Sort(params (string Field, bool Descending)[] fields)
    {
        var sort = new CommonLinqQueryDatasetTransformDefinitionSort();
        sort.Fields.AddRange(fields.Select(f => new CommonLinqQuerySortField { Field = f.Field, Descending = f.Descending }));
        return new() { Sort = sort };
    }

    /// <summary>
    /// Null leaves Skip or Take unset, which the page transform treats as no limit.
    /// </summary>
    private static CommonLinqQueryDatasetTransformDefinition Page(int? skip, int? take) => new() { Page = new() { Skip = skip, Take = take } };

    /// <summary>
    /// A null CLR type marks the projection as runtime, so the builder makes the row type itself.
    /// Row members then appear in the order the RulesMap entries were added, as the row strings
    /// show.
    /// </summary>
    private static CommonLinqQueryDatasetTransformDefinition Project(string? clrType, params (string Name, CommonLinqExpression Value)[] members)
    {
        var project = new CommonLinqInitObjectExpression { ClrType = clrType, IsRuntime = clrType is null };
        foreach (var (name, value) in members) project.RulesMap[name] = value;
        return new() { Project = project };
    }

    /// <summary>
    /// Each key is its own alias. A null Field is left unset rather than assigned, because
    /// generated protobuf string setters reject null; count needs no field.
    /// </summary>
    private static CommonLinqQueryDatasetTransformDefinition Group(string[] keys, params (string Op, string As, string? Field)[] aggregates)
    {
        var group = new CommonLinqQueryDatasetTransformDefinitionGroup();
        group.Keys.AddRange(keys.Select(k => new CommonLinqQueryFieldOrExprWithAlias { Field = k, Alias = k }));
        group.Aggregates.AddRange(aggregates.Select(a => a.Field is null
            ? new CommonLinqQueryDatasetTransformDefinitionGroupAggregateField { Op = a.Op, As = a.As }
            : new CommonLinqQueryDatasetTransformDefinitionGroupAggregateField { Op = a.Op, As = a.As, Field = a.Field }));
        return new() { Group = group };
    }

    /// <summary>
    /// Matches Order.Customer on the left with Customer.Name from the customers source on the
    /// right.
    /// </summary>
    private static CommonLinqQueryDatasetTransformDefinition Join(CommonLinqQueryDatasetTransformDefinitionJoinType kind) => new()
    {
        Join = new() { Source = new() { FromSource = "customers" }, Kind = kind, Left = Param("Customer"), Right = Param("Name") },
    };

    /// <summary>
    /// With no fields, whole rows are compared.
    /// </summary>
    private static CommonLinqQueryDatasetTransformDefinition Distinct(params string[] fields)
    {
        var distinct = new CommonLinqQueryDatasetTransformDefinitionDistinct();
        distinct.Fields.AddRange(fields.Select(Param));
        return new() { Distinct = distinct };
    }

    /// <summary>
    /// Appends the rows of the dataset with the given id; Distinct decides whether repeats are
    /// dropped.
    /// </summary>
    private static CommonLinqQueryDatasetTransformDefinition Union(string dataset, bool distinct) =>
        new() { Union = new() { Source = new() { FromDataset = new() { Id = dataset } }, Distinct = distinct } };

    private static CommonLinqQueryDatasetTransformDefinition AmountAbove(int amount) => Filter(Op(">", Param("Amount"), Int(amount)));

    [Fact]
    public async Task SourcesResolveParametersArgsDatasetsAndWrappedValues()
    {
        Assert.Equal([1, 2, 3, 4, 5], await IdsAsync(Request(Dataset("main", FromOrders))));

        // Args supply both the source list and the threshold. 1.5 > 1 keeps id 8, while 1 > 1
        // drops id 9.
        var fromArg = Request(Dataset("main", new() { FromSource = "extra" }, Filter(Op(">", Param("Amount"), Param("min")))));
        fromArg.Args["extra"] = CommonLinqWrappedAny.Pack(new List<Order> { new() { Id = 8, Amount = 1.5m }, new() { Id = 9, Amount = 1 } });
        fromArg.Args["min"] = CommonLinqWrappedAny.Pack(1m);
        Assert.Equal([8], await IdsAsync(fromArg));

        // eu filters to [1, 3, 5], then sorts by Amount descending to [3, 1, 5]. TransformResult 0
        // takes the rows after the filter but before the sort, so the > 7 filter gives [1, 3].
        var chained = Request(
            Dataset("eu", FromOrders, Filter(Op("EQ", Param("Region"), Str("EU"))), Sort(("Amount", true))),
            Dataset("main", new() { FromDataset = new() { Id = "eu", TransformResult = 0 } }, AmountAbove(7)));
        Assert.Equal([1, 3], await IdsAsync(chained));
        // Unset means eu's final result [3, 1, 5], giving [3, 1]. -1 means the raw source before
        // any transform, so every order above 7 passes: [1, 2, 3, 4].
        chained.DatasetOptions.Datasets[1].Source.FromDataset.TransformResult = null;
        Assert.Equal([3, 1], await IdsAsync(chained));
        chained.DatasetOptions.Datasets[1].Source.FromDataset.TransformResult = -1;
        Assert.Equal([1, 2, 3, 4], await IdsAsync(chained));

        // Only 9 > 8 passes; 8 is not above 8.
        var fromAny = Request(Dataset("main", new() { FromAny = CommonLinqWrappedAny.Pack(new List<Order> { new() { Id = 6, Amount = 9 }, new() { Id = 7, Amount = 8 } }) }, AmountAbove(8)));
        Assert.Equal([6], await IdsAsync(fromAny));
    }

    [Fact]
    public async Task OutputDatasetAndTransformResultPickWhatIsReturned()
    {
        // big gives [2, 3, 4], sorted by Id descending to [4, 3, 2]; small gives [1, 5]. With no
        // output id, the last dataset, small, is returned.
        var request = Request(
            Dataset("big", FromOrders, AmountAbove(15), Sort(("Id", true))),
            Dataset("small", FromOrders, Filter(Op("<", Param("Amount"), Int(15)))));
        Assert.Equal([1, 5], await IdsAsync(request));
        request.DatasetOptions.OutputDatasetId = "big";
        Assert.Equal([4, 3, 2], await IdsAsync(request));
        // Transform 0 is big's filter before its sort, and -1 returns big's unfiltered source.
        request.DatasetOptions.OutputDatasetTransformResult = 0;
        Assert.Equal([2, 3, 4], await IdsAsync(request));
        request.DatasetOptions.OutputDatasetTransformResult = -1;
        Assert.Equal([1, 2, 3, 4, 5], await IdsAsync(request));

        // A result compiles the expression it holds now, after a set or a copy with a new one.
        var result = new CommonLinqQueryDatasetResult { CurrentExpression = Expression.Lambda(Expression.Constant(1)), ExpressionCurrentBody = Expression.Constant(1), ElementType = typeof(int) };
        Assert.Equal(1, result.Compile().DynamicInvoke());
        Assert.Equal(2, (result with { CurrentExpression = Expression.Lambda(Expression.Constant(2)) }).Compile().DynamicInvoke());
        result.CurrentExpression = Expression.Lambda(Expression.Constant(3));
        Assert.Equal(3, result.Compile().DynamicInvoke());
    }

    [Fact]
    public async Task FilterKeepsMatchingRows()
    {
        // Both conditions hold for ids 2 and 4. Id 3 has Amount 30 but is in EU.
        Assert.Equal([2, 4], await IdsAsync(Request(Filter(Op("AND", Op(">=", Param("Amount"), Int(20)), Op("EQ", Param("Region"), Str("US")))))));
        // A lambda with a named parameter reaches members by a dotted path; Qty < 2 matches ids 2
        // and 4.
        var lambda = CommonLinqExpressionBuilder.CreateLambdaExpression(["o"], Op("<", Param("o.Qty"), Int(2)));
        Assert.Equal([2, 4], await IdsAsync(Request(Filter(lambda))));
    }

    [Fact]
    public async Task SortOrdersByEveryKeyKeepingTheFirstKeysOrder()
    {
        // Region ascending puts EU ids 1, 3 and 5 first, and Amount descending orders them 30, 10,
        // 5 as [3, 1, 5]. US ids 2 and 4 tie on 20 and keep source order until Id descending is
        // added as a third key, which makes them [4, 2].
        Assert.Equal([3, 1, 5, 2, 4], await IdsAsync(Request(Sort(("Region", false), ("Amount", true)))));
        Assert.Equal([3, 1, 5, 4, 2], await IdsAsync(Request(Sort(("Region", false), ("Amount", true), ("Id", true)))));
        // Ann's two orders sort by Amount, 30 before 10, and the single-order customers follow in
        // name order.
        Assert.Equal([3, 1, 2, 4, 5], await IdsAsync(Request(Sort(("Customer", false), ("Amount", true)))));
    }

    [Fact]
    public async Task ProjectBuildsNamedAndRuntimeRows()
    {
        // Only order 3 has Amount above 25; its Total is 30 × 3 = 90.
        var named = await RunAsync(Request(AmountAbove(25), Project(typeof(OrderCard).AssemblyQualifiedName, ("Customer", Param("Customer")), ("Total", Op("*", Param("Amount"), Param("Qty"))))));
        var card = Assert.IsType<OrderCard>(Assert.Single(named));
        Assert.Equal(("Ann", 90m), (card.Customer, card.Total));

        // Both US orders have Amount 20, so Twice is 40 for each.
        Assert.Equal(["Who=Bob,Twice=40", "Who=Cid,Twice=40"],
            await RowsAsync(Request(Filter(Op("EQ", Param("Region"), Str("US"))), Project(null, ("Who", Param("Customer")), ("Twice", Op("*", Param("Amount"), Int(2)))))));
    }

    [Fact]
    public async Task GroupAggregatesByKeysWithHaving()
    {
        // Groups come out in order of first appearance. For EU/Ann, Amounts 10 and 30 give sum 40,
        // mean 20 and a sample standard deviation of sqrt(200 / 1) ≈ 14.142. A single-row group
        // has no sample deviation, so its Spread is empty.
        var group = Group(["Region", "Customer"], ("count", "Orders", null), ("sum", "Total", "Amount"), ("avg", "Mean", "Amount"),
            ("min", "Low", "Qty"), ("max", "High", "Qty"), ("countdistinct", "Qtys", "Qty"), ("stdev", "Spread", "Amount"));
        Assert.Equal(
        [
            "Region=EU,Customer=Ann,Orders=2,Total=40,Mean=20,Low=2,High=3,Qtys=2,Spread=14.142135623730951",
            "Region=US,Customer=Bob,Orders=1,Total=20,Mean=20,Low=1,High=1,Qtys=1,Spread=",
            "Region=US,Customer=Cid,Orders=1,Total=20,Mean=20,Low=1,High=1,Qtys=1,Spread=",
            "Region=EU,Customer=Dee,Orders=1,Total=5,Mean=5,Low=4,High=4,Qtys=1,Spread=",
        ], await RowsAsync(Request(group)));

        // Having filters on the aggregate alias Total after grouping; only Dee's group, at 5,
        // fails > 10.
        group.Group.Having = Op(">", Param("Total"), Int(10));
        Assert.Equal(3, (await RunAsync(Request(group))).Count);
        // EU's Qtys 2, 3 and 4 are three distinct values, while US has 1 twice.
        Assert.Equal(["Region=EU,Qtys=3", "Region=US,Qtys=1"], await RowsAsync(Request(Group(["Region"], ("countdistinct", "Qtys", "Qty")))));
        // With no keys, every order folds into one row: 5 orders, total 85.
        Assert.Equal(["Orders=5,Total=85"], await RowsAsync(Request(Group([], ("count", "Orders", null), ("sum", "Total", "Amount")))));
    }

    [Fact]
    public async Task JoinPairsRowsInnerAndLeft()
    {
        // The inner join drops order 5, whose customer Dee has no match. Each row exposes both Id
        // from the order and Country from the customer.
        Assert.Equal(["1:NO", "2:UK", "3:NO", "4:SE"], (await RunAsync(Request(Join(CommonLinqQueryDatasetTransformDefinitionJoinType.Inner))))
            .Select(r => $"{r.GetType().GetProperty("Id")!.GetValue(r)}:{r.GetType().GetProperty("Country")!.GetValue(r)}"));
        // Sorted by Id, Dee's order 5 comes last with empty customer columns, while Ann's order 1
        // carries her values. Joined rows list order members before customer members.
        var left = await RowsAsync(Request(Join(CommonLinqQueryDatasetTransformDefinitionJoinType.Left), Sort(("Id", false))));
        Assert.Equal(5, left.Count);
        Assert.StartsWith("Id=5,Customer=Dee,", left[4]);
        Assert.EndsWith(",Name=,Country=,Since=", left[4]);
        Assert.EndsWith(",Name=Ann,Country=NO,Since=2001", left[0]);
        // Right and Full take the same path as Left.
        Assert.Equal(left, await RowsAsync(Request(Join(CommonLinqQueryDatasetTransformDefinitionJoinType.Full), Sort(("Id", false)))));
    }

    [Fact]
    public async Task PageSkipsAndTakesIgnoringUnsetOrNegativeValues()
    {
        // Skip 1 with Take 2 gives [2, 3], and an unset Skip or Take means no limit. Take 0 yields
        // nothing, and negative values are ignored, so all five orders return.
        Assert.Equal([2, 3], await IdsAsync(Request(Page(1, 2))));
        Assert.Equal([1, 2], await IdsAsync(Request(Page(null, 2))));
        Assert.Equal([4, 5], await IdsAsync(Request(Page(3, null))));
        Assert.Empty(await IdsAsync(Request(Page(0, 0))));
        Assert.Equal([1, 2, 3, 4, 5], await IdsAsync(Request(Page(-1, -1))));
    }

    [Fact]
    public async Task DistinctComparesWholeRowsOrTheGivenFields()
    {
        // After projecting to Region only, rows with equal members count as duplicates, leaving
        // one EU row and one US row.
        Assert.Equal(["Region=EU", "Region=US"], await RowsAsync(Request(Project(null, ("Region", Param("Region"))), Distinct())));
        // Region and Qty pairs repeat only for (US, 1) on ids 2 and 4, so the later id 4 is
        // dropped. By Region alone, only the first EU and first US orders, 1 and 2, remain.
        Assert.Equal([1, 2, 3, 5], await IdsAsync(Request(Distinct("Region", "Qty"))));
        Assert.Equal([1, 2], await IdsAsync(Request(Distinct("Region"))));
    }

    [Fact]
    public async Task UnionAppendsAnotherDatasetWithOrWithoutDuplicates()
    {
        // main yields [2, 3, 4] and eu yields [1, 3, 5]. The distinct union appends only 1 and 5,
        // while the plain union keeps the second 3.
        var ids = Request(Dataset("eu", FromOrders, Filter(Op("EQ", Param("Region"), Str("EU")))), Dataset("main", FromOrders, AmountAbove(15), Union("eu", true)));
        Assert.Equal([2, 3, 4, 1, 5], await IdsAsync(ids));
        ids.DatasetOptions.Datasets[1].Transforms[1].Union.Distinct = false;
        Assert.Equal([2, 3, 4, 1, 3, 5], await IdsAsync(ids));

        // Projected to Region, eu gives three EU rows and main five rows. The distinct union
        // collapses them to two, and without distinct all eight remain.
        var regions = Request(
            Dataset("eu", FromOrders, Filter(Op("EQ", Param("Region"), Str("EU"))), Project(null, ("Region", Param("Region")))),
            Dataset("main", FromOrders, Project(null, ("Region", Param("Region"))), Union("eu", true)));
        Assert.Equal(["Region=EU", "Region=US"], await RowsAsync(regions));
        regions.DatasetOptions.Datasets[1].Transforms[1].Union.Distinct = false;
        Assert.Equal(8, (await RunAsync(regions)).Count);
    }

    [Fact]
    public async Task UnwindFlattensAListMember()
    {
        // Each order's Lines are emitted in order, and order 3's empty list adds nothing. The rows
        // are the strings themselves.
        Assert.Equal(["a", "b", "c", "d", "e", "f"], (await RunAsync(Request(new CommonLinqQueryDatasetTransformDefinition { Unwind = new() { Field = "Lines" } }))).Cast<string>());
        // An unwind lambda can take the place of the field name. After the EU filter, only orders
        // 1, 3 and 5 contribute their lines.
        var lambda = CommonLinqExpressionBuilder.CreateLambdaExpression(["o"], Param("o.Lines"));
        Assert.Equal(["a", "b", "e", "f"], (await RunAsync(Request(Filter(Op("EQ", Param("Region"), Str("EU"))), new CommonLinqQueryDatasetTransformDefinition { Unwind = new() { Expr = lambda } }))).Cast<string>());
    }
}
