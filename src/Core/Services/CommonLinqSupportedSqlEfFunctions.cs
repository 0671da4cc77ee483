/*
 * Computes SQL-style aggregates in memory, dropping null inputs first. Var and VarP feed StDev and
 * StDevP through a square root that passes null through.
 */
namespace BuildingBlocks.CommonLinq.Core.Services;

public static class CommonLinqSupportedSqlEfFunctions
{
    public static double? StDev(IEnumerable<double?> values) =>
        SqrtOrNull(Var(values));

    public static double? StDevP(IEnumerable<double?> values) =>
        SqrtOrNull(VarP(values));

    public static double? Var(IEnumerable<double?> values)
    {
        var nonNull = NonNull(values);
        // Sample variance divides by n-1, so at least two values are needed. For 2 and 4 the mean
        // is 3 and the squared deviations sum to 2, so Var is 2, VarP is 1 and StDev is √2.
        if (nonNull.Count < 2)
        {
            return null;
        }

        var mean = nonNull.Average();
        return nonNull.Sum(v => (v - mean) * (v - mean)) / (nonNull.Count - 1);
    }

    public static double? VarP(IEnumerable<double?> values)
    {
        var nonNull = NonNull(values);
        if (nonNull.Count == 0)
        {
            return null;
        }

        var mean = nonNull.Average();
        return nonNull.Sum(v => (v - mean) * (v - mean)) / nonNull.Count;
    }

    public static int? ChecksumAgg(IEnumerable<int?> values)
    {
        var ints = values.Where(v => v.HasValue).Select(v => v!.Value).ToList();
        if (ints.Count == 0)
        {
            return null;
        }

        var checksum = 0;
        foreach (var value in ints)
        {
            // Rotates the checksum left by one bit, then XORs in the value. For inputs 1 and 2: 0
            // becomes 1, then 1 rotates to 2 and 2^2 gives 0.
            checksum = ((checksum << 1) | ((checksum >>> 31) & 1)) ^ value;
        }

        return checksum;
    }

    /// <summary>
    /// The count is exact, using Equals. Empty input gives 0, not null.
    /// </summary>
    public static long? ApproxCountDistinct(IEnumerable<object?> values) =>
        values.Where(v => v is not null).Distinct().LongCount();

    public static string? StringAgg(IEnumerable<string?> values, string? separator)
    {
        var nonNull = values.Where(v => v is not null).ToList();
        // No non-null values gives an empty string rather than null. A null separator joins the
        // values with nothing between them.
        return nonNull.Count == 0 ? string.Empty : string.Join(separator, nonNull!);
    }

    private static List<double> NonNull(IEnumerable<double?> values) =>
        values.Where(v => v.HasValue).Select(v => v!.Value).ToList();

    private static double? SqrtOrNull(double? value) =>
        value.HasValue ? Math.Sqrt(value.Value) : null;
}
