/*
 * Declares how a type is looked up by name and how a type is generated at run time from named
 * property types. ICommonLinqTypeRegistery joins both, so one service can do either.
 */
namespace BuildingBlocks.CommonLinq.Abstractions;

public interface ICommonLinqTypeResolver
{
    bool TryResolveType(string? typeName, out Type? type);
}

public interface ICommonLinqRuntimeTypeGenerator
{
    Task<Type> GenerateTypeAsync(
        string? nameHint,
        Dictionary<string, Type> propsInfo,
        Type? baseType = null,
        string assemblyDynamicName = "DynamicAssembly",
        string classDynamicName = "DynamicClass",
        string classDynamicModule = "MainModule",
        CancellationToken cancellationToken = default);
}

public interface ICommonLinqTypeRegistery : ICommonLinqTypeResolver, ICommonLinqRuntimeTypeGenerator;
