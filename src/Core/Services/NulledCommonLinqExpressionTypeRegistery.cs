/*
 * Resolves type names to CLR types and emits runtime classes with a given set of properties. Name
 * lookups are cached process-wide, but misses are not cached, so later assembly loads can still
 * satisfy them. Emitted types go into a single run-only dynamic assembly and are cached by shape,
 * so identical property lists with the same base type reuse one type. Each emitted type has public
 * get/set properties over private fields and value-based Equals and GetHashCode. All state is
 * static and shared across instances and threads.
 */
using BuildingBlocks.CommonLinq.Abstractions;
using System.Collections.Concurrent;
using System.Reflection;
using System.Reflection.Emit;

namespace BuildingBlocks.CommonLinq.Core.Services;

public class NulledCommonLinqExpressionTypeRegistery : ICommonLinqTypeRegistery
{
    /// <summary>
    /// Name-to-type cache. Only hits stay in it.
    /// </summary>
    private static readonly ConcurrentDictionary<string, Type> ResolvedClrTypes = new();
    /// <summary>
    /// Created once in the static initializer. AssemblyBuilderAccess.Run is not collectible, so
    /// emitted types live for the whole process.
    /// </summary>
    private static readonly ModuleBuilder RuntimeTypesModule = CreateRuntimeTypesModule();
    private static readonly ConcurrentDictionary<string, Type> RuntimeTypes = new();
    /// <summary>
    /// Makes emitted type names unique and is advanced with Interlocked.Increment.
    /// </summary>
    private static int runtimeTypeCounter;

    public Task<Type> GenerateTypeAsync(
        string? nameHint,
        Dictionary<string, Type> propsInfo,
        Type? baseType = null,
        string assemblyDynamicName = "DynamicAssembly",
        string classDynamicName = "DynamicClass",
        string classDynamicModule = "MainModule",
        CancellationToken cancellationToken = default)
    {
        // Only propsInfo and baseType shape the result; the name arguments do not reach the
        // emitted type, which is always named RuntimeType followed by a number. The dictionary's
        // enumeration order becomes the property order in the cache key.
        var resolvedType = GetOrEmitRuntimeType(propsInfo.Select(f => (f.Key, f.Value)), baseType);
        return Task.FromResult(resolvedType);
    }

    /// <summary>
    /// Returns false with typeof(object) for blank or unknown names. Exceptions other than these
    /// two propagate.
    /// </summary>
    public bool TryResolveType(string? typeName, out Type? type)
    {
        try
        {
            type = ResolveClrType(typeName);
            return true;
        }
        catch (ArgumentException) // typeName is null / empty / whitespace
        {
            type = typeof(object);
            return false;
        }
        catch (InvalidOperationException) // could not locate the type in any loaded assembly
        {
            type = typeof(object);
            return false;
        }
    }

    protected static Type ResolveClrType(string? clrType)
    {
        if (string.IsNullOrWhiteSpace(clrType))
        {
            throw new ArgumentException("clrType can't be null or empty when isRunTime is false.", nameof(clrType));
        }

        // Lookup order is Type.GetType, then a full-name match in each loaded assembly, then a
        // simple-name match across loadable types. The last step takes the first hit in assembly
        // order, so two classes both named Order resolve to whichever assembly is enumerated
        // first.
        var resolvedType = ResolvedClrTypes.GetOrAdd(clrType, name =>
        {
            var type = Type.GetType(name, throwOnError: false);
            if (type is not null)
            {
                return type;
            }

            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = assembly.GetType(name, throwOnError: false);
                if (type is not null)
                {
                    return type;
                }
            }

            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = GetLoadableTypes(assembly).FirstOrDefault(x => x.Name == name);
                if (type is not null)
                {
                    return type;
                }
            }

            return null;
        });
        // A miss is not kept, so the type is found once its assembly has loaded.
        if (resolvedType is null)
            ResolvedClrTypes.TryRemove(new KeyValuePair<string, Type>(clrType, null!));

        // When the type is not found, the name is reported in an InvalidOperationException, which
        // TryResolveType turns into false.
        return resolvedType
            ?? throw new InvalidOperationException(
                "Type '" + clrType + "' could not be found in any loaded assembly. " +
                "Use the full name (e.g. 'MyApp.Reports.SAARP001') or make sure its assembly is loaded.");
    }

    protected static Type GetOrEmitRuntimeType(IEnumerable<(string PropertyName, Type PropertyType)> properties, Type? baseType = null)
    {
        var shape = properties.ToList();
        // A null base contributes an empty string. For example, Id:int and Name:string with no
        // base give ">Id:System.Int32|Name:System.String". The same properties in another order
        // give a different key and a separate type.
        var key = baseType?.AssemblyQualifiedName + ">" + string.Join("|", shape.Select(p => $"{p.PropertyName}:{p.PropertyType.FullName}"));

        // ConcurrentDictionary may run the factory more than once under concurrent first calls,
        // but only one stored type is returned to all callers.
        return RuntimeTypes.GetOrAdd(key, _ => EmitRuntimeType(shape, baseType));
    }

    private static ModuleBuilder CreateRuntimeTypesModule()
    {
        var assemblyName = new AssemblyName("BuildingBlocks.CommonLinq.RuntimeTypes");
        var assemblyBuilder = AssemblyBuilder.DefineDynamicAssembly(assemblyName, AssemblyBuilderAccess.Run);
        return assemblyBuilder.DefineDynamicModule("BuildingBlocks.CommonLinq.RuntimeTypes");
    }

    private static Type EmitRuntimeType(IReadOnlyList<(string PropertyName, Type PropertyType)> properties, Type? baseType)
    {
        // Defining no constructor leaves the type with a default parameterless one that calls the
        // base type's parameterless constructor.
        var runtimeType = RuntimeTypesModule.DefineType(
            $"RuntimeType{Interlocked.Increment(ref runtimeTypeCounter)}",
            TypeAttributes.Public,
            baseType);

        // Equals and GetHashCode compare every property's value, so two rows or keys of the same
        // shape and content are equal, as GroupBy, DistinctBy and Union need in memory.
        var overrideAttributes = MethodAttributes.Public | MethodAttributes.Virtual | MethodAttributes.HideBySig;
        // Both methods are emitted step by step in the loop below. Equals takes one comparison
        // block per property, and GetHashCode keeps a running value on the evaluation stack,
        // starting at 0.
        var equalsIl = runtimeType.DefineMethod(nameof(Equals), overrideAttributes, typeof(bool), [typeof(object)]).GetILGenerator();
        var hashIl = runtimeType.DefineMethod(nameof(GetHashCode), overrideAttributes, typeof(int), Type.EmptyTypes).GetILGenerator();
        var other = equalsIl.DeclareLocal(runtimeType);
        var notEqual = equalsIl.DefineLabel();
        equalsIl.Emit(OpCodes.Ldarg_1);
        // Isinst yields null for null or for any other type, so Equals returns false unless the
        // argument is exactly this emitted type or derives from it.
        equalsIl.Emit(OpCodes.Isinst, runtimeType);
        equalsIl.Emit(OpCodes.Stloc, other);
        equalsIl.Emit(OpCodes.Ldloc, other);
        equalsIl.Emit(OpCodes.Brfalse, notEqual);
        hashIl.Emit(OpCodes.Ldc_I4_0);

        foreach (var property in properties)
        {
            var backingField = runtimeType.DefineField("_" + property.PropertyName, property.PropertyType, FieldAttributes.Private);

            // EqualityComparer<T>.Default.Equals(_p, other._p), and hash = hash * 31 + its hash.
            var comparer = typeof(EqualityComparer<>).MakeGenericType(property.PropertyType);
            var comparerDefault = comparer.GetProperty(nameof(EqualityComparer<object>.Default))!.GetMethod!;
            // Loads the comparer, this._p and other._p, then calls Equals(T, T). The first
            // mismatch jumps to the false branch.
            equalsIl.Emit(OpCodes.Call, comparerDefault);
            equalsIl.Emit(OpCodes.Ldarg_0);
            equalsIl.Emit(OpCodes.Ldfld, backingField);
            equalsIl.Emit(OpCodes.Ldloc, other);
            equalsIl.Emit(OpCodes.Ldfld, backingField);
            equalsIl.Emit(OpCodes.Callvirt, comparer.GetMethod(nameof(Equals), [property.PropertyType, property.PropertyType])!);
            equalsIl.Emit(OpCodes.Brfalse, notEqual);
            // Running hash = hash * 31 + comparer hash, with unchecked IL arithmetic that wraps on
            // overflow. For int properties 1 and 2: (0*31+1)*31+2 = 33.
            hashIl.Emit(OpCodes.Ldc_I4, 31);
            hashIl.Emit(OpCodes.Mul);
            hashIl.Emit(OpCodes.Call, comparerDefault);
            hashIl.Emit(OpCodes.Ldarg_0);
            hashIl.Emit(OpCodes.Ldfld, backingField);
            hashIl.Emit(OpCodes.Callvirt, comparer.GetMethod(nameof(GetHashCode), [property.PropertyType])!);
            hashIl.Emit(OpCodes.Add);
            // Properties declared on the base type are not part of Equals or GetHashCode; only the
            // properties emitted here are compared.
            var propertyBuilder = runtimeType.DefineProperty(property.PropertyName, PropertyAttributes.None, property.PropertyType, parameterTypes: null);

            var getAccessor = runtimeType.DefineMethod(
                "get_" + property.PropertyName,
                MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig,
                property.PropertyType,
                Type.EmptyTypes);

            var getIlGenerator = getAccessor.GetILGenerator();
            getIlGenerator.Emit(OpCodes.Ldarg_0);
            getIlGenerator.Emit(OpCodes.Ldfld, backingField);
            getIlGenerator.Emit(OpCodes.Ret);

            var setAccessor = runtimeType.DefineMethod(
                "set_" + property.PropertyName,
                MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig,
                returnType: null,
                new[] { property.PropertyType });

            var setIlGenerator = setAccessor.GetILGenerator();
            setIlGenerator.Emit(OpCodes.Ldarg_0);
            setIlGenerator.Emit(OpCodes.Ldarg_1);
            setIlGenerator.Emit(OpCodes.Stfld, backingField);
            setIlGenerator.Emit(OpCodes.Ret);

            propertyBuilder.SetGetMethod(getAccessor);
            propertyBuilder.SetSetMethod(setAccessor);
        }

        // Reached only after every property compared equal. With no properties, any two instances
        // are equal and the hash is 0.
        equalsIl.Emit(OpCodes.Ldc_I4_1);
        equalsIl.Emit(OpCodes.Ret);
        equalsIl.MarkLabel(notEqual);
        equalsIl.Emit(OpCodes.Ldc_I4_0);
        equalsIl.Emit(OpCodes.Ret);
        hashIl.Emit(OpCodes.Ret);

        // CreateType finalizes the type, and no member can be added to it afterwards.
        return runtimeType.CreateType()!;
    }

    private static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
    {
        try
        {
            return assembly.GetTypes();
        }
        catch (ReflectionTypeLoadException ex)
        {
            // Types that failed to load come back as null in ex.Types and are dropped by OfType,
            // so a partly broken assembly still contributes its loadable types.
            return ex.Types.OfType<Type>();
        }
    }
}
