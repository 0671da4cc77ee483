/*
 * Extends the generated protobuf contract types with helper methods. A sort field reports which
 * branch of its oneof is set. A wrapped Any carries a value in one of two ways: as a packed
 * protobuf message, or for any other value as JSON text inside a packed StringValue. It also
 * records an IsJson flag and the CLR type name. Pack builds the wrapper, and the TryUnpack methods
 * read it back using the same shared JSON options.
 */
using BuildingBlocks.CommonLinq.Abstractions;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Type = System.Type;

namespace BuildingBlocks.CommonLinq.Contracts;

public sealed partial class CommonLinqQuerySortField : ICommonLinqHasFieldOrExpr
{
    /// <summary>
    /// True: Field,
    /// False: Expr,
    /// null: None or Null.
    /// </summary>
    public bool? FieldTrueExprFalseNoneNull()
    {
        // An unset oneof maps to null, so only the Field case gives true.
        if (ValueCase == ValueOneofCase.None) return null;
        return ValueCase == ValueOneofCase.Field;
    }
}

public sealed partial class CommonLinqWrappedAny
{
    public bool TryUnpackJson<TValue>(out TValue value)
    {
        if (IsJson && Value.TryUnpack(out StringValue stringValue))
        {
            // True is returned whenever the payload is a JSON string, even if deserializing yields
            // null, as for the text "null".
            value = System.Text.Json.JsonSerializer.Deserialize<TValue>(stringValue.Value,
                CommonLinqStaticOptions.CommonLinqJsonSerializerOptions);
            return true;
        }

        value = default!;
        return false;
    }

    public bool TryUnpackJsonByType(Type type, out object? value)
    {
        if (IsJson && Value.TryUnpack(out StringValue stringValue))
        {
            value = System.Text.Json.JsonSerializer.Deserialize(stringValue.Value, type,
                CommonLinqStaticOptions.CommonLinqJsonSerializerOptions);
            return true;
        }

        value = null;
        return false;
    }

    public bool TryUnpackMessage<TValue>(out TValue value) where TValue : IMessage, new()
    {
        if (IsJson && Value.TryUnpack(out StringValue stringValue))
        {
            // A message stored as JSON is read with protobuf's JSON parser rather than
            // System.Text.Json.
            value = JsonParser.Default.Parse<TValue>(stringValue.Value);
            return true;
        }

        // When not stored as JSON, the Any is unpacked directly as TValue.
        return Value.TryUnpack(out value!);
    }

    public bool TryUnpackMessageByType(Type type, out object? value)
    {
        try
        {
            // Binds the generic method to a runtime type. A type that is not an IMessage with a
            // parameterless constructor makes MakeGenericMethod throw, and the catch turns that
            // into false.
            var method = GetType().GetMethod(nameof(TryUnpackMessage))
                ?.MakeGenericMethod(type);
            if (method == null)
            {
                value = null;
                return false;
            }

            // Invoke writes the out argument back into this array, so it is read from here after
            // the call.
            object?[] parameters = [null];
            var result = method.Invoke(this, parameters);
            value = parameters[0];
            return result is true;
        }
        catch
        {
            value = null;
            return false;
        }
    }

    public static CommonLinqWrappedAny Pack<TValue>(TValue? value)
    {
        // Returning an existing wrapper avoids wrapping it a second time.
        if (value is CommonLinqWrappedAny existing)
            return existing;

        if (value is IMessage message)
        {
            return new CommonLinqWrappedAny
            {
                ClrType = value.GetType().FullName,
                Value = Any.Pack(message),
                IsJson = false
            };
        }

        var jsonValue = new StringValue
        {
            Value = System.Text.Json.JsonSerializer.Serialize(value,
                CommonLinqStaticOptions.CommonLinqJsonSerializerOptions)
        };

        return new CommonLinqWrappedAny
        {
            ClrType = value?.GetType().FullName ?? string.Empty,
            Value = Any.Pack(jsonValue),
            IsJson = true
        };
    }
}
