/*
 * Checks the protobuf contract types at the serialization level. A deeply nested query request
 * must come back equal from both binary and JSON. CommonLinqWrappedAny must keep plain CLR values
 * as JSON and protobuf messages as messages. NestedRequest fills as many field kinds as it can, so
 * one round trip covers nested rules, repeated transforms, and the Args and Context maps. Nothing
 * here runs a query; the source names and output options are only data.
 */
using BuildingBlocks.CommonLinq.Contracts;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Google.Protobuf.WellKnownTypes;
using static BuildingBlocks.CommonLinq.Tests.TestSupport;

namespace BuildingBlocks.CommonLinq.Tests;

public class ContractsTests
{
    private static CommonLinqQueryRequest NestedRequest()
    {
        // Rule4 and Rule5 carry a decimal and a date as strings, so any field that reformats its
        // text would break the equality checks below.
        var filter = Op("AND",
            new CommonLinqExpression { ExprRules2 = new CommonLinqExpressionRules2 { Op = ">", Rule1 = Param("Age"), Rule2 = new() { ExprInt32Value = 18 } } },
            new CommonLinqExpression
            {
                ExprRules5 = new CommonLinqExpressionRules5
                {
                    Op = "IN", Rule1 = Param("Name"), Rule2 = new() { ExprString = "Ann" }, Rule3 = new() { ExprStringValue = "Bob" },
                    Rule4 = new() { ExprDecimal = "1.5" }, Rule5 = new() { ExprDatetime = "2024-02-29" },
                },
            },
            CommonLinqExpressionBuilder.CreateMethodCallLambdaExpression("ANY", "Numbers",
                CommonLinqExpressionBuilder.CreateLambdaExpressionInstance("n", Op(">", Param("n"), Dbl(2.5)))));
        var dataset = new CommonLinqQueryDatasetDefinition { Id = "people", Source = new() { FromSource = "x" } };
        dataset.Transforms.Add(new CommonLinqQueryDatasetTransformDefinition { Filter = filter });
        dataset.Transforms.Add(new CommonLinqQueryDatasetTransformDefinition { Page = new() { Skip = 1, Take = 2 } });
        dataset.Transforms.Add(new CommonLinqQueryDatasetTransformDefinition
        {
            Project = CommonLinqExpressionBuilder.CreateEntityProjectExpression<Person, PersonCard>("p").ExprLambda.Body.ExprInitObj,
        });
        var request = new CommonLinqQueryRequest { DatasetOptions = new() { OutputDatasetId = "people", OutputDatasetTransformResult = 1 } };
        request.DatasetOptions.Datasets.Add(dataset);
        request.Args["limit"] = CommonLinqWrappedAny.Pack(42);
        request.Context["user"] = "tester";
        return request;
    }

    [Fact]
    public void NestedRequestRoundTripsThroughBinaryAndJson()
    {
        var request = NestedRequest();

        // Re-serializing the parsed copy gives the same bytes, showing nothing was dropped or
        // reordered. Each map holds one entry, so map ordering cannot affect the bytes.
        var bytes = request.ToByteArray();
        var parsed = CommonLinqQueryRequest.Parser.ParseFrom(bytes);
        Assert.Equal(request, parsed);
        Assert.Equal(bytes, parsed.ToByteArray());
        // Reads the IN rule back by path, confirming that the AND rule list kept its order with
        // the IN rule second.
        var rules5 = parsed.DatasetOptions.Datasets[0].Transforms[0].Filter.ExprRuleSet.Rules[1].ExprRules5;
        Assert.Equal(("Bob", "2024-02-29"), (rules5.Rule3.ExprStringValue, rules5.Rule5.ExprDatetime));
        Assert.Equal(18, parsed.DatasetOptions.Datasets[0].Transforms[0].Filter.ExprRuleSet.Rules[0].ExprRules2.Rule2.ExprInt32Value);

        // The JSON formatter needs a type registry to write Any fields, such as the packed value
        // in Args, and the parser needs the same registry to read them back. Both the contract and
        // wrapper descriptors are registered.
        var registry = TypeRegistry.FromFiles(CommonLinqDtoReflection.Descriptor, WrappersReflection.Descriptor);
        var json = new JsonFormatter(JsonFormatter.Settings.Default.WithTypeRegistry(registry)).Format(request);
        Assert.Equal(request, new JsonParser(JsonParser.Settings.Default.WithTypeRegistry(registry)).Parse<CommonLinqQueryRequest>(json));

        // Changing one nested field of the parsed copy makes it unequal. This shows that equality
        // compares values deep in the tree and that parsing built objects independent of the
        // original.
        parsed.DatasetOptions.Datasets[0].Transforms[1].Page.Take = 3;
        Assert.NotEqual(request, parsed);
    }

    [Fact]
    public void WrappedAnyPacksAndUnpacksJsonValuesAndMessages()
    {
        // A List<int> is stored as JSON together with its CLR type name, which Type.GetType
        // resolves again for the untyped unpack.
        var list = CommonLinqWrappedAny.Pack(new List<int> { 1, 2, 3 });
        Assert.True(list.IsJson);
        Assert.True(list.TryUnpackJson(out List<int> numbers));
        Assert.Equal([1, 2, 3], numbers);
        Assert.True(list.TryUnpackJsonByType(System.Type.GetType(list.ClrType)!, out var byType));
        Assert.Equal([1, 2, 3], (List<int>)byType!);

        var page = new CommonLinqQueryDatasetTransformDefinitionPage { Skip = 4 };
        // A protobuf message is packed as a message, not JSON. The JSON unpack and an unpack into
        // a different message type both return false instead of throwing.
        var message = CommonLinqWrappedAny.Pack(page);
        Assert.False(message.IsJson);
        Assert.False(message.TryUnpackJson(out CommonLinqQueryDatasetTransformDefinitionPage _));
        Assert.True(message.TryUnpackMessage(out CommonLinqQueryDatasetTransformDefinitionPage unpacked));
        Assert.Equal(page, unpacked);
        Assert.True(message.TryUnpackMessageByType(typeof(CommonLinqQueryDatasetTransformDefinitionPage), out var unpackedByType));
        Assert.Equal(page, unpackedByType);
        Assert.False(message.TryUnpackMessage(out CommonLinqQueryDatasetTransformDefinitionSort _));

        // Packing something already wrapped returns that same instance rather than nesting it.
        Assert.Same(message, CommonLinqWrappedAny.Pack(message));
        // Built by hand, with IsJson set and the page's JSON text held in a StringValue.
        // TryUnpackMessage still yields the page, so it also accepts the JSON form of a message.
        var jsonMessage = new CommonLinqWrappedAny { IsJson = true, Value = Any.Pack(new StringValue { Value = JsonFormatter.Default.Format(page) }) };
        Assert.True(jsonMessage.TryUnpackMessage(out CommonLinqQueryDatasetTransformDefinitionPage fromJson));
        Assert.Equal(page, fromJson);
    }
}
