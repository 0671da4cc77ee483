/*
 * Resolves names, types and generated types while a LINQ expression is being built. Named
 * parameters and constants come from dictionaries given at construction. Parameters pushed through
 * PushParameter form a stack that shadows those dictionaries until the returned handle is
 * disposed. Outer parameters that are resolved are recorded for UsedParametersExpression. Type
 * lookup and type generation ask the resolvers and generators registered in the service provider
 * in turn, with a built-in fallback tried last.
 */
using BuildingBlocks.CommonLinq.Abstractions;
using Microsoft.Extensions.DependencyInjection;
using System.Linq.Expressions;

namespace BuildingBlocks.CommonLinq.Core.Services;

public class CommonLinqExpressionBuilderContext : ICommonLinqExpressionBuilderContext
{
    private IServiceProvider services;
    private ICommonLinqExpressionBuilder ruleBuilder;
    private Type restrictTargetOutputType;
    private Dictionary<string, Expression> _constantsExpression;
    private Dictionary<string, ParameterExpression> _parametersExpression;
    private List<ParameterExpression> _usedParametersExpression;
    private readonly List<ParameterExpression> _scopedParameters;

    public CommonLinqExpressionBuilderContext(IServiceProvider services, Dictionary<string, ParameterExpression> parametersExpression, Dictionary<string, Expression> constantsExpression,
        ICommonLinqExpressionBuilder ruleBuilder, Type restrictTargetOutputType)
    {
        this.services = services;
        this.ruleBuilder = ruleBuilder;
        this.restrictTargetOutputType = restrictTargetOutputType;
        _constantsExpression = constantsExpression ?? [];
        _parametersExpression = parametersExpression ?? [];
        _usedParametersExpression = [];
        _scopedParameters = [];
    }

    public IServiceProvider Services => services;

    /// <summary>
    /// When no builder was given, each access creates a new fallback instance, so callers cannot
    /// count on getting the same object back.
    /// </summary>
    public ICommonLinqExpressionBuilder RuleBuilder => ruleBuilder ?? new NulledCommonLinqExpressionBuilder();

    /// <summary>
    /// Returns a fresh list on every read. Only parameters found in the outer dictionary appear
    /// here; scoped parameters are never recorded.
    /// </summary>
    public IReadOnlyList<ParameterExpression> UsedParametersExpression => _usedParametersExpression.Distinct().ToList();

    public Type RestrictTargetOutputType => restrictTargetOutputType;

    /// <summary>
    /// Callers must dispose the handle to end the scope. Dispose removes the first matching entry,
    /// so a parameter pushed twice loses its earlier entry first.
    /// </summary>
    public IDisposable PushParameter(ParameterExpression parameter)
    {
        _scopedParameters.Add(parameter);

        return new RemoveScopedParameterWhenDisposed(_scopedParameters, parameter);
    }

    /// <summary>
    /// Parameters are tried before constants, so a parameter shadows a constant with the same name.
    /// A parameter match returns true when the found value is not null.
    /// </summary>
    public bool TryGetSource(string name, out Expression parameter) =>
        TryGetParameter(name, out var p) ? (parameter = p) != null : TryGetConstant(name, out parameter);

    public bool TryGetParameter(string name, out ParameterExpression parameter)
    {
        // An empty name means the innermost scoped parameter, or else the first entry the
        // dictionary enumerates. With both empty, First() throws InvalidOperationException.
        if (string.IsNullOrEmpty(name))
        {
            name = _scopedParameters.LastOrDefault()?.Name ?? _parametersExpression.First().Value.Name;
        }

        // Searches from the newest entry down, so with x pushed twice the inner x wins.
        for (var i = _scopedParameters.Count - 1; i >= 0; i--)
        {
            if (_scopedParameters[i].Name == name)
            {
                parameter = _scopedParameters[i];

                return true;
            }
        }

        if (_parametersExpression.TryGetValue(name, out parameter!))
        {
            // The Contains check keeps each outer parameter in the used list only once.
            if (!_usedParametersExpression.Contains(parameter))
            {
                _usedParametersExpression.Add(parameter);
            }
            return true;
        }

        return false;
    }


    public bool TryGetConstant(string name, out Expression constant)
    {
        if (_constantsExpression.TryGetValue(name, out constant!))
        {
            return true;
        }

        constant = null!;

        return false;
    }

    /// <summary>
    /// The fallback is appended after all registered resolvers, so any registered resolver that
    /// succeeds wins. On failure the out value is typeof(object).
    /// </summary>
    public bool TryGetType(string typeName, out Type type)
    {
        List<ICommonLinqTypeResolver> commonLinqExpressionTypesRegistries = [];
        commonLinqExpressionTypesRegistries.AddRange(Services.GetServices<ICommonLinqTypeResolver>());
        commonLinqExpressionTypesRegistries.Add(new NulledCommonLinqExpressionTypeRegistery());

        foreach (var registry in commonLinqExpressionTypesRegistries)
        {
            if (registry.TryResolveType(typeName, out type!))
            {
                return true;
            }
        }
        type = typeof(object);
        return false;
    }

    public async Task<Type> GenerateTypeAsync(string nameHint, IEnumerable<(string, Type)> fieldsTypes, CancellationToken cancellationToken)
    {
        Type dictionaryType = typeof(Dictionary<string, object>);
        // Duplicate field names keep their first type: ("a", int) and ("a", string) give a:int.
        Dictionary<string, Type> propsInfo = fieldsTypes.DistinctBy(f => f.Item1).ToDictionary(kv => kv.Item1, kv => kv.Item2);

        List<ICommonLinqRuntimeTypeGenerator> commonLinqTypeBuilders = [];
        commonLinqTypeBuilders.AddRange(Services.GetServices<ICommonLinqRuntimeTypeGenerator>());
        commonLinqTypeBuilders.Add(new NulledCommonLinqExpressionTypeRegistery());

        // The first generator to return a non-null type wins. If every generator returns null, a
        // Dictionary<string, object> type is used.
        foreach (var registry in commonLinqTypeBuilders)
        {
            Type generated = await registry.GenerateTypeAsync(nameHint, propsInfo, null, "DynamicAssembly", "DynamicClass", "MainModule", cancellationToken).ConfigureAwait(false);
            if (generated != null)
            {
                dictionaryType = generated;
                break;
            }
        }

        return dictionaryType;
    }

    private sealed class RemoveScopedParameterWhenDisposed(List<ParameterExpression> scopedParameters, ParameterExpression parameter)
        : IDisposable
    {
        public void Dispose()
        {
            scopedParameters.Remove(parameter);
        }
    }
}
