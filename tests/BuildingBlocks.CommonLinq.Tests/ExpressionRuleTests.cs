/*
 * Checks how the expression builder reads operator spellings, lines up operands of mixed numeric
 * and nullable types, folds arithmetic over more than two operands, rejects malformed operations
 * and lambdas, picks function overloads and types empty wrapper values. Every case builds a tree
 * against the shared Person parameter and runs it on Ann unless another person is passed, so each
 * expected value follows from Ann's fields in TestSupport.
 */
using BuildingBlocks.CommonLinq.Contracts;
using static BuildingBlocks.CommonLinq.Tests.TestSupport;

namespace BuildingBlocks.CommonLinq.Tests;

public class ExpressionRuleTests
{
    /// <summary>
    /// Builds WHERE over the Numbers list with a lambda whose parameters are the given name plus
    /// any extra names, so one extra name makes a two-parameter lambda.
    /// </summary>
    private static CommonLinqExpression Where(string parameter, CommonLinqExpression body, params string[] extraParameters) =>
        CommonLinqExpressionBuilder.CreateMethodCallExpression("WHERE", Param("Numbers"),
            CommonLinqExpressionBuilder.CreateLambdaExpression([parameter, .. extraParameters], body));

    [Fact]
    public async Task OperatorAliasesMapToTheSameOperation()
    {
        // Ann is active and 30, so the AND of true and 30 == 30 is true.
        Assert.Equal(true, await EvalAsync(Op("&&", Param("IsActive"), Op("==", Param("Age"), Int(30)))));
        Assert.Equal(false, await EvalAsync(Op("and", Param("IsActive"), Op("equals to", Param("Age"), Int(31)))));
        Assert.Equal(true, await EvalAsync(Op("||", new() { ExprBool = false }, Op("!=", Param("Age"), Int(31)))));
        Assert.Equal(false, await EvalAsync(Op("<>", Param("Age"), Int(30))));
        // The spaced spelling "> =" is read as greater-or-equal, so 30 >= 30 is true, while "gt"
        // on the next line is strict and gives false.
        Assert.Equal(true, await EvalAsync(Op("> =", Param("Age"), Int(30))));
        Assert.Equal(false, await EvalAsync(Op("gt", Param("Age"), Int(30))));
        // "n in" acts as not-in here: 30 is neither 1 nor 2, and the result is true.
        Assert.Equal(true, await EvalAsync(Op("n in", Param("Age"), Int(1), Int(2))));
    }

    [Fact]
    public async Task OperandsOfDifferentTypesAreAligned()
    {
        // Age is int and Big is long, and 30 < 5,000,000,000 only holds if Age is widened rather
        // than Big narrowed.
        Assert.Equal(true, await EvalAsync(Op("<", Param("Age"), Param("Big"))));
        Assert.Equal(true, await EvalAsync(Op(">", Param("Big"), Param("Age"))));
        Assert.Equal(true, await EvalAsync(Op("EQ", Param("Score"), Int(4))));
        // A default Person has a null Score, so 4 EQ null gives false rather than an error.
        Assert.Equal(false, await EvalAsync(Op("EQ", Int(4), Param("Score")), new Person()));
        Assert.Equal(true, await EvalAsync(Op("IN", Param("Score"), Int(9), Int(4))));
        // Price 2.5m plus Score 4 comes out as the decimal 6.5m, with the nullable int raised to
        // decimal.
        Assert.Equal(6.5m, await EvalAsync(Op("+", Param("Price"), Param("Score"))));
        Assert.Equal(8.0, await EvalAsync(Op("^", Dbl(2), Int(3))));
        // Score 4 raised to 1.5 is 8.0, a double.
        Assert.Equal(8.0, await EvalAsync(Op("^", Param("Score"), Dbl(1.5))));
    }

    [Fact]
    public async Task ArithmeticFoldsLeftToRightAndGuardsDivisionByZero()
    {
        // Operands fold from the left: (10 - 3) - 2 = 5, and on the next line (2 ^ 3) ^ 2 = 64.
        Assert.Equal(5, await EvalAsync(Op("-", Int(10), Int(3), Int(2))));
        Assert.Equal(64, await EvalAsync(Op("^", Int(2), Int(3), Int(2))));
        Assert.Equal(10, await EvalAsync(Op("/", Int(100), Int(5), Int(2))));
        // Integer division truncates, so 7 / 2 is 3.
        Assert.Equal(3, await EvalAsync(Op("/", Int(7), Int(2))));
        Assert.Equal(0, await EvalAsync(Op("/", Param("Age"), Int(0))));
        // A zero divisor anywhere in the chain makes the whole result 0, here after 100 / 5 has
        // already given 20.
        Assert.Equal(0, await EvalAsync(Op("/", Int(100), Int(5), Int(0))));
        Assert.Equal(0, await EvalAsync(Op("/", Int(100), Int(5), Int(2), Int(0))));
        Assert.Equal(0m, await EvalAsync(Op("/", Param("Price"), new() { ExprDecimal = "0" })));
        // Integer multiplication is checked: int.MaxValue * 2 throws OverflowException, which
        // DynamicInvoke wraps in TargetInvocationException.
        var overflow = await Assert.ThrowsAsync<System.Reflection.TargetInvocationException>(() => EvalAsync(Op("*", Int(int.MaxValue), Int(2))));
        Assert.IsType<OverflowException>(overflow.InnerException);
    }

    [Fact]
    public async Task MalformedOperationsAndLambdasAreRefused()
    {
        // NOT takes one operand, so two are refused, while "!" with one gives false for the active
        // Ann.
        await Assert.ThrowsAsync<NotImplementedException>(() => EvalAsync(Op("NOT", Param("IsActive"), Param("IsActive"))));
        Assert.Equal(false, await EvalAsync(Op("!", Param("IsActive"))));
        // EQ needs exactly two operands of matching types, so three operands or a string against
        // an int are refused, as is the unknown operator "%".
        await Assert.ThrowsAsync<NotImplementedException>(() => EvalAsync(Op("EQ", Param("Age"), Int(1), Int(2))));
        await Assert.ThrowsAsync<NotImplementedException>(() => EvalAsync(Op("EQ", Param("Name"), Int(1))));
        await Assert.ThrowsAsync<NotImplementedException>(() => EvalAsync(Op("%", Param("Age"), Int(1))));
        await Assert.ThrowsAsync<NotImplementedException>(() => EvalAsync(Op("+", Param("Name"), Int(1))));

        // Numbers is [3, 8, 1, 6], so n > 5 keeps 8 and 6 in their order.
        Assert.Equal(new[] { 8, 6 }, (IEnumerable<int>)(await EvalAsync(Where("n", Op(">", Param("n"), Int(5)))))!);
        // A lambda with two parameters is refused, as is one whose body is not a predicate (n + 5)
        // and a WHERE whose argument is not a lambda.
        await Assert.ThrowsAsync<NotImplementedException>(() => EvalAsync(Where("n", Op(">", Param("n"), Int(5)), "m")));
        await Assert.ThrowsAsync<NotImplementedException>(() => EvalAsync(Where("n", Op("+", Param("n"), Int(5)))));
        await Assert.ThrowsAsync<NotImplementedException>(() => EvalAsync(CommonLinqExpressionBuilder.CreateMethodCallExpression("WHERE", Param("Numbers"), Param("IsActive"))));
        // SUM on the scalar Age is refused, and an unknown static member path throws
        // ArgumentNullException.
        await Assert.ThrowsAsync<NotImplementedException>(() => EvalAsync(CommonLinqExpressionBuilder.CreateMethodCallExpression("SUM", Param("Age"), [])));
        await Assert.ThrowsAsync<ArgumentNullException>(() => EvalAsync(Param("math.nope")));
    }

    [Fact]
    public async Task RoundIsTakenByMathBeforeDecimal()
    {
        // Both roundings go to the even neighbour: 2.5 gives 2.0, and 2.345m to two places gives
        // 2.34m.
        Assert.Equal(2.0, await EvalAsync(Func("ROUND", Dbl(2.5))));
        Assert.Equal(2.34m, await EvalAsync(Func("ROUND", new CommonLinqExpression { ExprDecimal = "2.345" }, Int(2))));
        // Price 2.5m rounds up to 3m.
        Assert.Equal(3m, await EvalAsync(Func("DECIMAL.CEILING", Param("Price"))));
        Assert.Equal(-3.0, await EvalAsync(Func("FLOOR", Dbl(-2.5))));
        // DECIMAL.ROUND has no overload that takes the double 2.5, and SQRT has none for a string.
        await Assert.ThrowsAsync<NotImplementedException>(() => EvalAsync(Func("DECIMAL.ROUND", Dbl(2.5))));
        await Assert.ThrowsAsync<NotImplementedException>(() => EvalAsync(Func("SQRT", Str("x"))));
    }

    [Fact]
    public async Task EmptyWrapperValuesAreNullsOfTheirNullableType()
    {
        // An empty decimal wrapper is null, so Price 2.5m is not equal to it and is unequal.
        Assert.Equal(false, await EvalAsync(Op("EQ", Param("Price"), new() { ExprDecimalValue = "" })));
        Assert.Equal(true, await EvalAsync(Op("NE", Param("Price"), new() { ExprDecimalValue = "" })));
        var (context, _) = Context();
        CommonLinqExpression[] empty = [new() { ExprDecimalValue = "" }, new() { ExprCharValue = "" }, new() { ExprGuidValue = "" },
            new() { ExprTimespanValue = "" }, new() { ExprDatetimeoffsetValue = "" }, new() { ExprDatetimeValue = "" }];
        Type[] types = [typeof(decimal?), typeof(char?), typeof(Guid?), typeof(TimeSpan?), typeof(DateTimeOffset?), typeof(DateTime?)];
        // Each empty wrapper builds an expression of the nullable form of its type, pairing
        // empty[i] with types[i].
        for (var i = 0; i < empty.Length; i++)
        {
            Assert.Equal(types[i], (await empty[i].BuildExpressionAsync(context, default))!.Type);
        }
    }
}
