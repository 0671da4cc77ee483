/*
 * Checks that the type registry finds loaded types by full or short name, picks up assemblies
 * loaded after a failed lookup, and emits runtime types from a property map. Emitted types are
 * reused for an identical map, and their instances compare by content.
 */
using System.Reflection;
using System.Reflection.Emit;
using BuildingBlocks.CommonLinq.Core.Services;

namespace BuildingBlocks.CommonLinq.Tests;

/// <summary>
/// A type only this file declares, so both its full and its short name can be looked up.
/// </summary>
public class RegistryProbeRow;

public class TypeRegistryTests
{
    [Fact]
    public async Task ResolvesTypesByNameAndEmitsRuntimeTypes()
    {
        var registry = new NulledCommonLinqExpressionTypeRegistery();
        Assert.True(registry.TryResolveType("System.DateTime", out var dateTime));
        Assert.Equal(typeof(DateTime), dateTime);
        Assert.True(registry.TryResolveType(typeof(RegistryProbeRow).FullName, out var full));
        Assert.True(registry.TryResolveType(nameof(RegistryProbeRow), out var shortName));
        Assert.Equal((typeof(RegistryProbeRow), typeof(RegistryProbeRow)), (full, shortName));
        // An empty name fails and still hands back typeof(object) rather than null.
        Assert.False(registry.TryResolveType("", out var empty));
        Assert.Equal(typeof(object), empty);
        Assert.False(registry.TryResolveType("No.Such.TypeAnywhere", out _));
        // A type whose assembly loads after a failed lookup is found once it is there.
        Assert.False(registry.TryResolveType("LateLoadedProbeRow", out _));
        var late = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("LateLoadedProbe"), AssemblyBuilderAccess.Run)
            .DefineDynamicModule("LateLoadedProbe").DefineType("LateLoadedProbeRow", TypeAttributes.Public).CreateType();
        Assert.True(registry.TryResolveType("LateLoadedProbeRow", out var lateFound));
        Assert.Same(late, lateFound);

        // The name passed does not matter for reuse: null and "other" with the same properties and
        // types give the same type.
        var type = await registry.GenerateTypeAsync(null, new() { ["Name"] = typeof(string), ["Count"] = typeof(int?) });
        Assert.Same(type, await registry.GenerateTypeAsync("other", new() { ["Name"] = typeof(string), ["Count"] = typeof(int?) }));
        // Properties come out in the map's insertion order with the exact types, including the
        // nullable int.
        Assert.Equal([("Name", typeof(string)), ("Count", typeof(int?))], type.GetProperties().Select(p => (p.Name, p.PropertyType)));

        // Sets both properties on a fresh instance, so the equality checks below depend only on
        // the given values.
        object Row(string name, int? count)
        {
            var row = Activator.CreateInstance(type)!;
            type.GetProperty("Name")!.SetValue(row, name);
            type.GetProperty("Count")!.SetValue(row, count);
            return row;
        }
        Assert.Equal(2, type.GetProperty("Count")!.GetValue(Row("a", 2)));
        // Rows of the same content are equal, as grouping, distinct and union need.
        Assert.Equal(Row("a", null), Row("a", null));
        Assert.Equal(Row("a", 2).GetHashCode(), Row("a", 2).GetHashCode());
        Assert.NotEqual(Row("a", 2), Row("a", 3));
        Assert.NotEqual(Row("a", 2), Row("b", 2));
        Assert.False(Row("a", 2).Equals(null));
    }
}
