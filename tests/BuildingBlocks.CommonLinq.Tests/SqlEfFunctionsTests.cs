/*
 * Checks the SQL-style aggregates, computed directly from arrays, on their arithmetic and on
 * inputs with nulls or too few values.
 */
using BuildingBlocks.CommonLinq.Core.Services;

namespace BuildingBlocks.CommonLinq.Tests;

public class SqlEfFunctionsTests
{
    [Fact]
    public void ComputesSqlAggregatesAndTheirNullAndTooFewCases()
    {
        // Nulls are skipped, leaving eight values with mean 40 / 8 = 5 and squared deviations
        // summing to 32: sample variance 32 / 7, population variance 32 / 8 = 4, population
        // deviation 2.
        double?[] values = [2, 4, null, 4, 4, 5, 5, 7, 9];
        Assert.Equal(32.0 / 7, CommonLinqSupportedSqlEfFunctions.Var(values)!.Value, 10);
        Assert.Equal(4.0, CommonLinqSupportedSqlEfFunctions.VarP(values)!.Value, 10);
        Assert.Equal(Math.Sqrt(32.0 / 7), CommonLinqSupportedSqlEfFunctions.StDev(values)!.Value, 10);
        Assert.Equal(2.0, CommonLinqSupportedSqlEfFunctions.StDevP(values)!.Value, 10);

        // One value is too few for the sample forms, which give null, while VarP gives 0; with no
        // values at all StDevP is null.
        Assert.Null(CommonLinqSupportedSqlEfFunctions.Var([3, null]));
        Assert.Null(CommonLinqSupportedSqlEfFunctions.StDev([3]));
        Assert.Equal(0.0, CommonLinqSupportedSqlEfFunctions.VarP([3, null]));
        Assert.Null(CommonLinqSupportedSqlEfFunctions.StDevP([null]));

        Assert.Equal(0, CommonLinqSupportedSqlEfFunctions.ChecksumAgg([1, null, 2]));
        Assert.Equal(1, CommonLinqSupportedSqlEfFunctions.ChecksumAgg([0x40000000, 0, 0]));
        // All-null input gives null.
        Assert.Null(CommonLinqSupportedSqlEfFunctions.ChecksumAgg([null]));
        // Nulls are left out and "a" counts once beside 3, so there are two distinct values.
        Assert.Equal(2L, CommonLinqSupportedSqlEfFunctions.ApproxCountDistinct(["a", null, "a", 3]));
        // StringAgg skips nulls, joins without a separator when it is null, and returns an empty
        // string when nothing is left.
        Assert.Equal("a,b", CommonLinqSupportedSqlEfFunctions.StringAgg(["a", null, "b"], ","));
        Assert.Equal("ab", CommonLinqSupportedSqlEfFunctions.StringAgg(["a", "b"], null));
        Assert.Equal("", CommonLinqSupportedSqlEfFunctions.StringAgg([null], ","));
    }
}
