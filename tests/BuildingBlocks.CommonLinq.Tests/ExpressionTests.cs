/*
 * Exercises the expression builder end to end: message helpers, parameter paths, named and static
 * constants, typed constant payloads, operations of every payload shape, conditionals, function
 * calls, LINQ method calls over lists and queryables, object initialisation into named and runtime
 * types, and custom rule builders registered in the service collection. Trees are built against
 * the Person parameter x from TestSupport and run on Ann, or on Bob where the other branch of a
 * case is needed. The custom builders at the end receive the caller's context, so values they
 * build in turn resolve against the same parameter and constants.
 */
using System.Linq.Expressions;
using BuildingBlocks.CommonLinq.Abstractions;
using BuildingBlocks.CommonLinq.Contracts;
using BuildingBlocks.CommonLinq.Core.Services;
using Microsoft.Extensions.DependencyInjection;
using static BuildingBlocks.CommonLinq.Tests.TestSupport;

namespace BuildingBlocks.CommonLinq.Tests;

public class ExpressionTests
{
    /// <summary>
    /// Bob differs from Ann where the branches need it: inactive, 70 years old, no Score and
    /// Numbers [1, 2].
    /// </summary>
    private static readonly Person Bob = new() { Name = "Bob", Age = 70, Score = null, Big = 1, Price = 10m, IsActive = false, Numbers = [1, 2] };

    /// <summary>
    /// Wraps a body in a one-parameter lambda for the method-call cases.
    /// </summary>
    private static CommonLinqExpression Lambda(string parameter, CommonLinqExpression body) =>
        CommonLinqExpressionBuilder.CreateLambdaExpression([parameter], body);

    /// <summary>
    /// Calls the method on the member or constant named by target, passing the given arguments.
    /// </summary>
    private static CommonLinqExpression Call(string method, string target, params CommonLinqExpression[] args) =>
        CommonLinqExpressionBuilder.CreateMethodCallExpression(method, Param(target), args);

    [Fact]
    public async Task MessageHelpersBuildTreesThatEvaluate()
    {
        // Ann is active and has 8 > 7 in Numbers, so the rule set is true; Bob is inactive and has
        // no number above 7, so it is false.
        var rules = CommonLinqExpressionRuleSet.CreateOperationExpressionForExprParams("AND", "IsActive")
            .AddOperationRuleSet("OR", ["IsActive"], set => set.AddMethodCallExpression("ANY", "Numbers",
                CommonLinqExpressionBuilder.CreateLambdaExpression(["n"], Op(">", Param("n"), Int(7)))));
        var tree = new CommonLinqExpression { ExprRuleSet = rules };
        Assert.Equal(true, await EvalAsync(tree));
        Assert.Equal(false, await EvalAsync(tree, Bob));

        Assert.Equal(false, await EvalAsync(CommonLinqExpressionBuilder.CreateRuleOperationForExprParams("NOT", "IsActive")));
        // "IsActive" and "x.IsActive" reach the same property, so the OR is true for Ann.
        Assert.Equal(true, await EvalAsync(CommonLinqExpressionBuilder.CreateRuleSetOperationForExprParams("OR", ["IsActive", "x.IsActive"]), Ann));
        // WHERE n >= 6 over Ann's [3, 8, 1, 6] keeps 8 and 6, which SUM turns into 14.
        var where = CommonLinqExpressionBuilder.CreateMethodCallLambdaExpression("WHERE", "Numbers",
            CommonLinqExpressionBuilder.CreateLambdaExpressionInstance("n", Op(">=", Param("n"), Int(6))));
        Assert.Equal(14, await EvalAsync(CommonLinqExpressionBuilder.CreateMethodCallExpression("SUM", where, [])));
    }

    [Fact]
    public async Task ResolvesParameterPathsConstantsStaticMembersAndTypedConstants()
    {
        // A path may start with the parameter name x or leave it out and start at a member of
        // Person.
        Assert.Equal("Oslo", await EvalAsync(Param("x.Address.City")));
        Assert.Equal("Oslo", await EvalAsync(Param("Address.City")));
        Assert.Equal(30, await EvalAsync(Param("Age")));
        // limit and list are names from the context's constant map rather than members of Person.
        Assert.Equal(20, await EvalAsync(Param("limit")));
        Assert.Equal([5, 10, 15], (List<int>)(await EvalAsync(Param("list")))!);
        // Dotted paths that start with a type name reach static members, and the lower-case
        // math.pi shows that type and member names match without regard to case.
        Assert.Equal(DateTime.Now.Year, await EvalAsync(Param("DateTime.Now.Year")));
        Assert.Equal(int.MaxValue, await EvalAsync(Param("int.MaxValue")));
        Assert.Equal(Math.PI, await EvalAsync(Param("math.pi")));
        Assert.Equal(string.Empty, await EvalAsync(Param("string.Empty")));

        // Each pair is a payload and the value it should produce, typed as the payload's CLR type.
        // Out-of-range numbers are cut to the target type, so 300 as a byte is 300 - 256 = 44 and
        // 258 is 2; a char payload keeps its first character, and empty value wrappers give null.
        var constants = new (CommonLinqExpression Expression, object? Value)[]
        {
            (new() { ExprBool = true }, true), (new() { ExprByte = 300 }, (byte)44), (new() { ExprSbyte = -2 }, (sbyte)-2),
            (new() { ExprShort = 7 }, (short)7), (new() { ExprUshort = 8 }, (ushort)8), (new() { ExprUint32 = 9 }, 9u),
            (new() { ExprInt64 = -10 }, -10L), (new() { ExprUint64 = 11 }, 11UL), (new() { ExprFloat = 1.5f }, 1.5f),
            (Dbl(2.5), 2.5), (new() { ExprDecimal = "3.25" }, 3.25m), (new() { ExprChar = "yz" }, 'y'),
            (new() { ExprString = "s" }, "s"), (new() { ExprDatetime = "2024-02-29T10:00:00" }, new DateTime(2024, 2, 29, 10, 0, 0)),
            (new() { ExprDatetimeoffset = "2024-02-29T10:00:00+02:00" }, new DateTimeOffset(2024, 2, 29, 10, 0, 0, TimeSpan.FromHours(2))),
            (new() { ExprTimespan = "01:02:03" }, new TimeSpan(1, 2, 3)),
            (new() { ExprGuid = "9d1b7c2e-3f4a-4b5c-8d6e-7f8091a2b3c4" }, Guid.Parse("9d1b7c2e-3f4a-4b5c-8d6e-7f8091a2b3c4")),
            (new() { ExprInt32Value = 12 }, 12), (new() { ExprByteValue = 258 }, (byte)2), (new() { ExprShortValue = 3 }, (short)3),
            (new() { ExprDecimalValue = "4.5" }, 4.5m), (new() { ExprCharValue = "q" }, 'q'), (new() { ExprStringValue = "v" }, "v"),
            (new() { ExprDatetimeValue = "2020-01-02" }, new DateTime(2020, 1, 2)), (new() { ExprTimespanValue = "00:00:05" }, TimeSpan.FromSeconds(5)),
            (new() { ExprGuidValue = "" }, null), (new() { ExprDecimalValue = "" }, null),
        };
        // Both sides are boxed objects, so each comparison also fails if the built value has a
        // different CLR type, such as long for an int.
        foreach (var (expression, value) in constants)
            Assert.Equal(value, await EvalAsync(expression));
    }

    [Fact]
    public async Task OperationsBuildForEveryPayloadShape()
    {
        // 30 + 5 = 35 stays int, while 2 * 3.5 on the next line promotes the int to double.
        Assert.Equal(35, await EvalAsync(Op("+", Param("Age"), Int(5))));
        Assert.Equal(7.0, await EvalAsync(Op("*", Int(2), Dbl(3.5))));
        // int Age plus long Big is long: 30 + 5,000,000,000 = 5,000,000,030.
        Assert.Equal(5_000_000_030L, await EvalAsync(Op("+", Param("Age"), Param("Big"))));
        // decimal Price divided by int 2 stays decimal: 2.5m / 2 = 1.25m.
        Assert.Equal(1.25m, await EvalAsync(Op("/", Param("Price"), Int(2))));
        Assert.Equal(1024, await EvalAsync(Op("^", Int(2), Int(10))));
        Assert.Equal(true, await EvalAsync(Op("AND", Param("IsActive"), Op(">", Param("Age"), Int(18)))));
        // XNOR is true when both sides agree, and Ann is active and 30 < 99; NOR on the next line
        // is false because IsActive is true.
        Assert.Equal(true, await EvalAsync(Op("XNOR", Param("IsActive"), Op("<", Param("Age"), Int(99)))));
        Assert.Equal(false, await EvalAsync(Op("NOR", Param("IsActive"), new() { ExprBool = false })));
        // IN compares the first operand with the others, and NIN also accepts a list constant: 30
        // is not among 5, 10 and 15.
        Assert.Equal(true, await EvalAsync(Op("IN", Param("Age"), Int(10), Int(30))));
        Assert.Equal(true, await EvalAsync(Op("NIN", Param("Age"), Param("list"))));
        // ?? gives Ann's Score of 4, and the fallback 0 for Bob, whose Score is null.
        Assert.Equal(4, await EvalAsync(Op("??", Param("Score"), Int(0))));
        Assert.Equal(0, await EvalAsync(Op("??", Param("Score"), Int(0)), Bob));

        // The fixed-arity payloads carry the operator and their operands in named slots, and each
        // is expected to evaluate as the same operation over those operands in slot order.
        var rule = new CommonLinqExpression { ExprRule = new() { Op = "NOT", Rule = Param("IsActive") } };
        var leftRight = new CommonLinqExpression { ExprRl = new() { Op = "-", Left = Param("Age"), Right = Int(1) } };
        var rules2 = new CommonLinqExpression { ExprRules2 = new() { Op = "EQ", Rule1 = Param("Name"), Rule2 = new() { ExprString = "Ann" } } };
        var rules3 = new CommonLinqExpression { ExprRules3 = new() { Op = "+", Rule1 = Int(1), Rule2 = Int(2), Rule3 = Int(3) } };
        var rules4 = new CommonLinqExpression { ExprRules4 = new() { Op = "*", Rule1 = Int(1), Rule2 = Int(2), Rule3 = Int(3), Rule4 = Int(4) } };
        var rules5 = new CommonLinqExpression { ExprRules5 = new() { Op = "OR", Rule1 = rules2, Rule2 = rules2, Rule3 = rules2, Rule4 = rules2, Rule5 = rules2 } };
        var rules6 = new CommonLinqExpression { ExprRules6 = new() { Op = "+", Rule1 = Int(1), Rule2 = Int(2), Rule3 = Int(3), Rule4 = Int(4), Rule5 = Int(5), Rule6 = Int(6) } };
        var rules7 = new CommonLinqExpression { ExprRules7 = new() { Op = "IN", Rule1 = Int(7), Rule2 = Int(1), Rule3 = Int(2), Rule4 = Int(3), Rule5 = Int(4), Rule6 = Int(5), Rule7 = Int(7) } };
        // Traced on Ann: NOT true is false, 30 - 1 = 29, Name EQ "Ann" is true, 1+2+3 = 6, 1*2*3*4
        // = 24, five true ORs are true, 1 through 6 sum to 21, and 7 is found among 1, 2, 3, 4, 5,
        // 7.
        Assert.Equal([false, 29, true, 6, 24, true, 21, true],
            [await EvalAsync(rule), await EvalAsync(leftRight), await EvalAsync(rules2), await EvalAsync(rules3),
             await EvalAsync(rules4), await EvalAsync(rules5), await EvalAsync(rules6), await EvalAsync(rules7)]);
    }

    [Fact]
    public async Task ConditionalTakesTheFirstMatchingBranchElseTheDefault()
    {
        // Branches are tried in the order they were added, and the default is used when none
        // matches.
        var conditional = new CommonLinqConditionalExpression { DefaultBranch = new() { ExprString = "senior" } };
        conditional.Branches.Add(new CommonLinqConditionalBranch { When = Op("<", Param("Age"), Int(18)), Then = new() { ExprString = "minor" } });
        conditional.Branches.Add(new CommonLinqConditionalBranch { When = Op("<", Param("Age"), Int(65)), Then = new() { ExprString = "adult" } });
        var expression = new CommonLinqExpression { ExprCond = conditional };

        // Ann at 30 fails < 18 and passes < 65, giving "adult"; Bob at 70 passes neither; age 3
        // passes both and takes the first.
        Assert.Equal("adult", await EvalAsync(expression));
        Assert.Equal("senior", await EvalAsync(expression, Bob));
        Assert.Equal("minor", await EvalAsync(expression, new Person { Age = 3 }));
        // With no branches at all the default alone is the result.
        Assert.Equal("x", await EvalAsync(new CommonLinqExpression { ExprCond = new() { DefaultBranch = new() { ExprString = "x" } } }));
    }

    [Fact]
    public async Task FunctionCallsReachMathDecimalStringAndDateTime()
    {
        // Function names work with or without a type prefix and in any letter case, as ABS,
        // MATH.ROUND, decimal.multiply and DateTime.IsLeapYear show.
        Assert.Equal(3, await EvalAsync(Func("ABS", Int(-3))));
        // 2.567 rounded to one place is 2.6.
        Assert.Equal(2.6, await EvalAsync(Func("MATH.ROUND", Dbl(2.567), Int(1))));
        Assert.Equal(2m, await EvalAsync(Func("DECIMAL.FLOOR", Param("Price"))));
        // 2.5m * 3 = 7.5m, kept as decimal.
        Assert.Equal(7.5m, await EvalAsync(Func("decimal.multiply", Param("Price"), new() { ExprDecimal = "3" })));
        Assert.Equal("Ann!", await EvalAsync(Func("CONCAT", Param("Name"), Str("!"))));
        // STR.SEARCH is true here because "Ann" contains "nn".
        Assert.Equal(true, await EvalAsync(Func("STR.SEARCH", Param("Name"), Str("nn"))));
        Assert.Equal("a", await EvalAsync(Func("TRIM", Str("  a "))));
        // February 2024 has 29 days, and 2023 is not a leap year.
        Assert.Equal(29, await EvalAsync(Func("DAYSINMONTH", Int(2024), Int(2))));
        Assert.Equal(false, await EvalAsync(Func("DateTime.IsLeapYear", Int(2023))));
    }

    [Fact]
    public async Task MethodCallsRunOnListsAndQueryables()
    {
        // Ann's Numbers is [3, 8, 1, 6] and the query constant holds 4, 9 and 16.
        var above = Lambda("n", Op(">", Param("n"), Int(2)));
        // SUM with a selector adds doubled items: (3 + 8 + 1 + 6) * 2 = 36.
        Assert.Equal(36, await EvalAsync(Call("SUM", "Numbers", Lambda("n", Op("*", Param("n"), Int(2))))));
        // Method calls chain: WHERE n > 2 keeps 3, 8, 6 and SUM gives 17; SELECT n * 2 gives 6,
        // 16, 2, 12 and MAX gives 16.
        Assert.Equal(17, await EvalAsync(CommonLinqExpressionBuilder.CreateMethodCallExpression("SUM", Call("WHERE", "Numbers", above), [])));
        Assert.Equal(16, await EvalAsync(CommonLinqExpressionBuilder.CreateMethodCallExpression("MAX", Call("SELECT", "Numbers", Lambda("n", Op("*", Param("n"), Int(2)))), [])));
        // The queryable constant is handled like the list: 16 > 12 makes ANY true, and 4 and 9
        // make the count 2.
        Assert.Equal(true, await EvalAsync(Call("ANY", "query", Lambda("n", Op(">", Param("n"), Int(12))))));
        Assert.Equal(2, await EvalAsync(Call("COUNT", "query", Lambda("n", Op("<", Param("n"), Int(12))))));
        Assert.Equal(3, await EvalAsync(Call("FIRST", "Numbers")));
        // No item is above 100, so FirstOrDefault gives the default 0.
        Assert.Equal(0, await EvalAsync(Call("FirstOrDefault", "Numbers", Lambda("n", Op(">", Param("n"), Int(100))))));
        Assert.Equal(6, await EvalAsync(Call("LAST", "Numbers")));
        // Of 4, 9 and 16 the last below 10 is 9.
        Assert.Equal(9, await EvalAsync(Call("LASTORDEFAULT", "query", Lambda("n", Op("<", Param("n"), Int(10))))));
        // AVG is 18 over 4 items, 4.5.
        Assert.Equal(4.5, await EvalAsync(Call("AVG", "Numbers")));
        Assert.Equal(1, await EvalAsync(Call("MIN", "Numbers")));
        // The selector gives -4, 1 and 8, so MAX is 8.
        Assert.Equal(8, await EvalAsync(Call("MAX", "query", Lambda("n", Op("-", Param("n"), Int(8))))));
        // Sample aggregates divide by n - 1 and population ones by n: Numbers has mean 4.5 and
        // squared deviations summing to 29, so STDEV is the root of 29 / 3 and VARP is 29 / 4 =
        // 7.25.
        Assert.Equal(Math.Sqrt(29.0 / 3), (double)(await EvalAsync(Call("STDEV", "Numbers")))!, 10);
        Assert.Equal(7.25, (double)(await EvalAsync(Call("VARP", "Numbers")))!, 10);
        // n / 2 is integer division, giving 2, 4 and 8; their squared deviations from 14/3 sum to
        // 168/9, and over 3 items that is 56/9 before the root.
        Assert.Equal(Math.Sqrt(56.0 / 9), (double)(await EvalAsync(Call("EF.Functions.StDevP", "query", Lambda("n", Op("/", Param("n"), Int(2))))))!, 10);
        // Over 4, 9 and 16 the squared deviations from 29/3 sum to 654/9, and divided by 2 that is
        // 109/3.
        Assert.Equal(109.0 / 3, (double)(await EvalAsync(Call("VAR", "query", Lambda("n", Param("n")))))!, 10);
    }

    [Fact]
    public async Task ObjectInitBuildsNamedAndRuntimeTypes()
    {
        // The target type is named by its assembly-qualified name, and each map entry assigns a
        // property from a built expression.
        var named = new CommonLinqInitObjectExpression { ClrType = typeof(PersonCard).AssemblyQualifiedName };
        named.RulesMap["Name"] = Param("Name");
        named.RulesMap["Years"] = Param("Age");
        // Age is an int but Years is a long, so the value is converted on assignment and reads
        // back as 30L.
        var card = Assert.IsType<PersonCard>(await EvalAsync(new() { ExprInitObj = named }));
        Assert.Equal(("Ann", 30L), (card.Name, card.Years));

        // With IsRuntime set and no type name, the builder makes a type holding the mapped
        // properties, read back here by reflection.
        var runtime = new CommonLinqInitObjectExpression { IsRuntime = true };
        runtime.RulesMap["City"] = Param("Address.City");
        runtime.RulesMap["Next"] = Op("+", Param("Age"), Int(1));
        var row = (await EvalAsync(new() { ExprInitObj = runtime }))!;
        Assert.Equal(("Oslo", 31), ((string)row.GetType().GetProperty("City")!.GetValue(row)!, (int)row.GetType().GetProperty("Next")!.GetValue(row)!));

        // The projection's lambda parameter is p, and the callback adds Years from p.Big; Name
        // still comes out as "Ann" with no entry, so matching members are mapped without one.
        var projection = CommonLinqExpressionBuilder.CreateEntityProjectExpression<Person, PersonCard>("p", (init, _) => init.RulesMap["Years"] = Param("p.Big"));
        // SELECT over the people constant runs the projection on Ann, and FIRST takes the single
        // card.
        var first = CommonLinqExpressionBuilder.CreateMethodCallExpression("FIRST", Call("SELECT", "people", projection), []);
        var projected = Assert.IsType<PersonCard>(await EvalAsync(first));
        Assert.Equal(("Ann", 5_000_000_000L), (projected.Name, projected.Years));
    }

    /// <summary>
    /// Claims three op names; predicate_string compares the built value with 18 and the other two
    /// double it, which is what the formula and predicate checks in the test below expect.
    /// </summary>
    private sealed class DoublingRuleBuilder : ICommonLinqExpressionCustomRuleBuilderService
    {
        public bool CanBuildExpression(ICommonLinqExpressionBuilderContext context, IHasCommonLinqExpressionCustomRule args) =>
            args.Op is "double" or "formula_string" or "predicate_string";

        public async Task<Expression> BuildExpressionAsync(ICommonLinqExpressionBuilderContext context, IHasCommonLinqExpressionCustomRule args, CancellationToken cancellationToken)
        {
            // Building through context.RuleBuilder resolves "Age" against the same parameter x
            // that the outer tree uses.
            var value = await context.RuleBuilder.BuildExprParamAsync(args.Value, context, cancellationToken);
            return args.Op == "predicate_string"
                ? Expression.GreaterThan(value, Expression.Constant(18))
                : Expression.Multiply(value, Expression.Constant(2));
        }
    }

    /// <summary>
    /// Answers only the op "unpack", turning the packed value back into an object of the named type
    /// and returning it as a constant of that type.
    /// </summary>
    private sealed class UnpackingRuleAnyBuilder : ICommonLinqExpressionCustomRuleAnyBuilderService
    {
        public bool CanBuildExpression(ICommonLinqExpressionBuilderContext context, IHasCommonLinqExpressionCustomRuleAny args) => args.Op == "unpack";

        public Task<Expression> BuildExpressionAsync(ICommonLinqExpressionBuilderContext context, IHasCommonLinqExpressionCustomRuleAny args, CancellationToken cancellationToken)
        {
            context.TryGetType(args.Type, out var type);
            args.Value.TryUnpackJsonByType(type, out var value);
            return Task.FromResult<Expression>(Expression.Constant(value, type));
        }
    }

    [Fact]
    public async Task CustomRulesUseTheCallersBuilders()
    {
        // Both builders join the standard registrations, so the context's service provider can
        // hand them to the expression builder.
        var services = Services(s => s
            .AddSingleton<ICommonLinqExpressionCustomRuleBuilderService, DoublingRuleBuilder>()
            .AddSingleton<ICommonLinqExpressionCustomRuleAnyBuilderService, UnpackingRuleAnyBuilder>());
        // "double" on Age gives 60, and the formula and predicate payloads on the next lines give
        // the same doubling and the over-18 check.
        Assert.Equal(60, await EvalAsync(new() { ExprCustomRule = new() { Op = "double", Value = "Age" } }, services: services));
        Assert.Equal(60, await EvalAsync(new() { ExprFormula = "x.Age" }, services: services));
        Assert.Equal(true, await EvalAsync(new() { ExprPredicate = "Age" }, services: services));
        // The list is packed together with its CLR type name, which the any-builder resolves again
        // to unpack it.
        var wrapped = CommonLinqWrappedAny.Pack(new List<int> { 1, 2 });
        Assert.Equal([1, 2], (List<int>)(await EvalAsync(new() { ExprCustomRuleAny = new() { Op = "unpack", Type = wrapped.ClrType, Value = wrapped } }, services: services))!);

        var (context, x) = Context(services);
        // parameterAccess resolves a path without any custom builder, whereas the following double
        // rule is found among the registered custom builders.
        var city = await new NulledCommonLinqExpressionBuilder().BuildExpressionRuleAsync(context, new CommonLinqExpressionCustomRuleV1 { Op = "parameterAccess", Value = "Address.City" }, default);
        Assert.Equal("Oslo", Expression.Lambda(city, x).Compile().DynamicInvoke(Ann));
        var twice = await new NulledCommonLinqExpressionBuilder().BuildExpressionRuleAsync(context, new CommonLinqExpressionCustomRuleV1 { Op = "double", Value = "Age" }, default);
        Assert.Equal(60, Expression.Lambda(twice, x).Compile().DynamicInvoke(Ann));
        // An op that no builder claims throws NotImplementedException, both on the direct call and
        // through a payload built with the default services.
        await Assert.ThrowsAsync<NotImplementedException>(() => new NulledCommonLinqExpressionBuilder().BuildExpressionRuleAsync(context, new CommonLinqExpressionCustomRuleV1 { Op = "other" }, default));
        await Assert.ThrowsAsync<NotImplementedException>(() => new CommonLinqExpression { ExprCustomRule = new() { Op = "other", Value = "Age" } }.BuildExpressionAsync(Context().Context, default));
    }
}
