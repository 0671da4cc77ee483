using System.Text.Json;

namespace BuildingBlocks.CommonLinq.Abstractions;

public static class CommonLinqStaticOptions
{
    /// <summary>
    /// One instance shared by the packing and the unpacking of JSON values, so both read and
    /// write the same shape.
    /// </summary>
    public static JsonSerializerOptions CommonLinqJsonSerializerOptions { get; } = new();
}
