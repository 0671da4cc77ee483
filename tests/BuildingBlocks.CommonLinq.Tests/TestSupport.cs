/*
 * Shared fixtures for the tests: a Person model with a nested Address, the sample person Ann, a
 * service provider carrying the CommonLinq registrations, a builder context, an evaluator that
 * compiles a built tree and runs it on a person, and short factories for common payloads. Context
 * and EvalAsync work together: each evaluation makes a fresh context whose parameter x is the same
 * one the compiled lambda takes, so paths resolved while building read from the person passed at
 * invoke time.
 */
using System.Linq.Expressions;
using BuildingBlocks.CommonLinq.Abstractions;
using BuildingBlocks.CommonLinq.Contracts;
using BuildingBlocks.CommonLinq.Core.Services;
using Microsoft.Extensions.DependencyInjection;

// The dataset tests share NulledCommonLinqDatasetBuilderService.DefaultParameterExpressions.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BuildingBlocks.CommonLinq.Tests;

public class Address
{
    public string City { get; set; } = "";
}

public class Person
{
    public int Id { get; set; }
    public string Name { get; set; } = "";
    public int Age { get; set; }
    public int? Score { get; set; }
    public long Big { get; set; }
    public decimal Price { get; set; }
    public bool IsActive { get; set; }
    public Address Address { get; set; } = new();
    public List<int> Numbers { get; set; } = [];
}

public class PersonCard
{
    public string Name { get; set; } = "";
    public long Years { get; set; }
}

public static class TestSupport
{
    /// <summary>
    /// Most expected values in the tests are traced from these fields, so changing one means
    /// retracing them.
    /// </summary>
    public static readonly Person Ann = new()
    {
        Id = 7, Name = "Ann", Age = 30, Score = 4, Big = 5_000_000_000, Price = 2.5m, IsActive = true,
        Address = new() { City = "Oslo" }, Numbers = [3, 8, 1, 6],
    };

    /// <summary>
    /// configure runs after AddCommonLinqExpression, so tests can add builders next to the standard
    /// registrations.
    /// </summary>
    public static IServiceProvider Services(Action<IServiceCollection>? configure = null)
    {
        var services = new ServiceCollection().AddCommonLinqExpression();
        configure?.Invoke(services);
        return services.BuildServiceProvider();
    }

    /// <summary>
    /// A context built as NulledCommonLinqDatasetBuilderService builds one: the parameter x of
    /// Person, and the constants list (a List of int), query (an IQueryable of int), people (a
    /// List of Person) and limit (an int).
    /// </summary>
    public static (ICommonLinqExpressionBuilderContext Context, ParameterExpression X) Context(IServiceProvider? services = null)
    {
        var x = Expression.Parameter(typeof(Person), "x");
        var constants = new Dictionary<string, Expression>
        {
            ["list"] = Expression.Constant(new List<int> { 5, 10, 15 }),
            ["query"] = Expression.Constant(new[] { 4, 9, 16 }.AsQueryable(), typeof(IQueryable<int>)),
            ["people"] = Expression.Constant(new List<Person> { Ann }),
            ["limit"] = Expression.Constant(20),
        };
        // The parameter map holds x under the name "x", which is how paths such as x.Address.City
        // find it; without a provider the standard services are used.
        return (new CommonLinqExpressionBuilderContext(services ?? Services(), new() { ["x"] = x }, constants, null!, null!), x);
    }

    /// <summary>Builds the expression against x, compiles it and runs it on the person.</summary>
    public static async Task<object?> EvalAsync(CommonLinqExpression expression, Person? person = null, IServiceProvider? services = null)
    {
        var (context, x) = Context(services);
        var body = await expression.BuildExpressionAsync(context, default);
        // Converting to object gives one delegate shape for every result type and boxes value
        // types; DynamicInvoke wraps anything the tree throws in TargetInvocationException, and
        // Ann is used when no person is given.
        return Expression.Lambda(Expression.Convert(body!, typeof(object)), x).Compile().DynamicInvoke(person ?? Ann);
    }

    public static CommonLinqExpression Param(string path) => new() { ExprParam = path };
    public static CommonLinqExpression Int(int value) => new() { ExprInt32 = value };
    public static CommonLinqExpression Str(string value) => new() { ExprString = value };
    public static CommonLinqExpression Dbl(double value) => new() { ExprDouble = value };

    /// <summary>
    /// The first rule is the left operand and any further rules are folded into the operation, as
    /// the arithmetic tests trace.
    /// </summary>
    public static CommonLinqExpression Op(string op, params CommonLinqExpression[] rules) =>
        CommonLinqExpressionBuilder.CreateRuleSetOperationForExprRules(op, rules);

    /// <summary>
    /// Arguments are added in the order given, so they line up with the called method's parameters.
    /// </summary>
    public static CommonLinqExpression Func(string func, params CommonLinqExpression[] args)
    {
        var call = new CommonLinqFunctionCallExpression { Func = func };
        call.Args.AddRange(args);
        return new() { ExprFuncCall = call };
    }
}
