/*
 * Holds one node of a serializable expression tree as a protobuf oneof. The object field value_
 * carries the payload and valueCase_ names which case it is, so setting any case replaces the one
 * before it. BuildExpressionAsync turns the node into a System.Linq.Expressions tree in three
 * stages. First the payload may build itself. Then the marker interface the payload implements
 * picks a family of builder services from the context's service provider, tried in turn. Last,
 * string and constant cases are mapped to calls on the context's RuleBuilder. Everything else is
 * protobuf machinery (copy, equality, hashing, sizing, writing, parsing), and it reads, writes or
 * counts only the case valueCase_ names.
 */
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Linq.Expressions;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;
using Microsoft.Extensions.DependencyInjection;
using BuildingBlocks.CommonLinq.Abstractions;

// ReSharper disable InconsistentNaming

namespace BuildingBlocks.CommonLinq.Contracts;

/// <summary>
/// The debugger shows the JSON diagnostic string from ToString instead of the type name. An
/// instance holds zero or one payload at a time. Each typed getter returns a default (empty string,
/// zero, false or null) when its own case is not active. Equals and GetHashCode depend on that:
/// they may read every getter without casting the wrong object.
/// </summary>
[DebuggerDisplay("{ToString(),nq}")]
public sealed class CommonLinqExpression : AbstractCommonLinqExpression, IHasCommonLinqBuildExpression,
    IMessage<CommonLinqExpression>, IEquatable<CommonLinqExpression>, IDeepCloneable<CommonLinqExpression>, IBufferMessage
{
    /// <summary>
    /// Resolves the payload in a fixed order. A payload that builds itself wins outright. Otherwise
    /// the first marker interface it implements, in the order checked below, picks one
    /// builder-service family. Otherwise ValueCase picks a RuleBuilder call. Within a family,
    /// services run in the order GetServices yields them and the first non-null expression is
    /// returned. A service that throws is logged and skipped. The result is null for None and for
    /// any case the final switch does not list, such as ExprRule, when the payload implements none
    /// of the interfaces.
    /// </summary>
    public async Task<Expression?> BuildExpressionAsync(ICommonLinqExpressionBuilderContext context,
        CancellationToken cancellationToken)
    {
        // Checked before every marker interface. A payload that implements this and also one of
        // the marker interfaces below is never handed to a builder service; it always builds
        // itself.
        if (value_ is IHasCommonLinqBuildExpression buildExpression)
            return await buildExpression.BuildExpressionAsync(context, cancellationToken).ConfigureAwait(false);

        // Operation rules go to builder services. Only the first matching interface counts, so the
        // order of these if blocks decides which family sees a payload that implements several of
        // them.
        if (value_ is IHasCommonLinqExpressionOperation operationRule)
        {
            // Where is lazy, so a service's CanBuildExpression runs just before that service would
            // be tried. Once one returns an expression, the remaining services are never asked,
            // not even CanBuildExpression.
            var srvs = context.Services.GetServices<ICommonLinqExpressionOperationRulesBuilder>().Where(s => s.CanBuildExpression(context, operationRule));
            // An empty registration list, or a filter that rejects every service, skips the loop
            // at once and goes straight to the throw below.
            foreach (var srv in srvs)
            {
                // Each attempt stands alone, so a throwing service does not stop a later service
                // from producing the expression.
                try
                {
                    // Every service gets the same context and token, and the payload passed is the
                    // same object its CanBuildExpression just accepted.
                    var expr = await srv.BuildExpressionAsync(context, operationRule, cancellationToken).ConfigureAwait(false);
                    // A null result means this service could not build the payload after all, and
                    // the loop moves on to the next matching service.
                    if (expr != null) return expr;
                }
                catch (Exception e)
                {
                    // Written through Serilog's static logger with the payload and service type
                    // names as structured properties; the exception goes into the event and is not
                    // rethrown.
                    Serilog.Log.Logger.Warning(e, "Error building expression for {TypeName} using {ServiceName}", operationRule.GetType().Name,
                        srv.GetType().Name);
                }
            }

            // Reached in three cases: no service matched, every matching service returned null, or
            // every one threw. The caller gets a NotImplementedException naming the payload type,
            // not the logged exceptions.
            throw new NotImplementedException(
                $"Cann't build {operationRule.GetType().Name} there is no service to build this instance");
        }

        // Custom rules run the same try-each-service loop, and running out of services throws as
        // in the other branches.
        if (value_ is IHasCommonLinqExpressionCustomRule customRule)
        {
            // Filtered against ICommonLinqExpressionCustomRuleBuilderService registrations, lazily as in
            // the operation branch.
            var srvs = context.Services.GetServices<ICommonLinqExpressionCustomRuleBuilderService>().Where(s => s.CanBuildExpression(context, customRule));
            foreach (var srv in srvs)
            {
                try
                {
                    var expr = await srv.BuildExpressionAsync(context, customRule, cancellationToken).ConfigureAwait(false);
                    // A non-null expression ends the whole method here; the later interface checks
                    // and the switch are never reached.
                    if (expr != null) return expr;
                }
                catch (Exception e)
                {
                    Serilog.Log.Logger.Warning(e, "Error building expression for {TypeName} using {ServiceName}", customRule.GetType().Name,
                        srv.GetType().Name);
                }
            }

            throw new NotImplementedException(
                $"Cann't build {customRule.GetType().Name} there is no service to build this instance");
        }

        // Conditional payloads go to the conditional rule builder services. As in the operation
        // branch, running out of services throws, so a conditional payload never reaches the
        // constant switch.
        if (value_ is IHasCommonLinqConditionalExpression conditionalRule)
        {
            // Only services whose CanBuildExpression accepts this payload take part, and they are
            // asked one by one as the loop advances.
            var srvs = context.Services.GetServices<ICommonLinqConditionalExpressionRuleBuilderService>().Where(s => s.CanBuildExpression(context, conditionalRule));
            foreach (var srv in srvs)
            {
                try
                {
                    var expr = await srv.BuildExpressionAsync(context, conditionalRule, cancellationToken).ConfigureAwait(false);
                    // The first non-null expression wins, even when later registered services
                    // could also build it.
                    if (expr != null) return expr;
                }
                catch (Exception e)
                {
                    // Logged like the other branches, so a failing conditional builder shows as a
                    // warning and the loop moves on to the next service.
                    Serilog.Log.Logger.Warning(e, "Error building expression for {TypeName} using {ServiceName}", conditionalRule.GetType().Name,
                        srv.GetType().Name);
                }
            }

            throw new NotImplementedException(
                $"Cann't build {conditionalRule.GetType().Name} there is no service to build this instance");
        }

        // Function-call payloads have their own service family, and an exhausted loop ends in the
        // same NotImplementedException.
        if (value_ is IHasCommonLinqFunctionCallExpression functionCallRule)
        {
            // Matching is by the ICommonLinqFunctionCallExpressionBuilderService registrations
            // only. A method-call service is never asked here, even if it could handle the
            // payload.
            var srvs = context.Services.GetServices<ICommonLinqFunctionCallExpressionBuilderService>().Where(s => s.CanBuildExpression(context, functionCallRule));
            foreach (var srv in srvs)
            {
                try
                {
                    var expr = await srv.BuildExpressionAsync(context, functionCallRule, cancellationToken).ConfigureAwait(false);
                    // A service that returns null counts as declining, exactly like one that
                    // throws, except that nothing is logged.
                    if (expr != null) return expr;
                }
                catch (Exception e)
                {
                    Serilog.Log.Logger.Warning(e, "Error building expression for {TypeName} using {ServiceName}", functionCallRule.GetType().Name,
                        srv.GetType().Name);
                }
            }

            throw new NotImplementedException(
                $"Cann't build {functionCallRule.GetType().Name} there is no service to build this instance");
        }

        // Method-call payloads follow the same pattern with their own service interface. Reaching
        // this check means the payload implements none of the interfaces tested above.
        if (value_ is IHasCommonLinqMethodCallExpression methodCallRule)
        {
            var srvs = context.Services.GetServices<ICommonLinqMethodCallExpressionBuilderService>().Where(s => s.CanBuildExpression(context, methodCallRule));
            foreach (var srv in srvs)
            {
                try
                {
                    var expr = await srv.BuildExpressionAsync(context, methodCallRule, cancellationToken).ConfigureAwait(false);
                    // Returns as soon as one method-call service succeeds.
                    if (expr != null) return expr;
                }
                catch (Exception e)
                {
                    // The warning carries the failing service's type name, which tells apart
                    // several registered services for the same payload type.
                    Serilog.Log.Logger.Warning(e, "Error building expression for {TypeName} using {ServiceName}", methodCallRule.GetType().Name,
                        srv.GetType().Name);
                }
            }

            throw new NotImplementedException(
                $"Cann't build {methodCallRule.GetType().Name} there is no service to build this instance");
        }

        // Lambda payloads are routed to lambda builder services. Moving this block above another
        // one would change which family sees a payload that implements both interfaces.
        if (value_ is IHasCommonLinqLambdaExpression lambdaRule)
        {
            var srvs = context.Services.GetServices<ICommonLinqLambdaExpressionBuilderService>().Where(s => s.CanBuildExpression(context, lambdaRule));
            foreach (var srv in srvs)
            {
                try
                {
                    var expr = await srv.BuildExpressionAsync(context, lambdaRule, cancellationToken).ConfigureAwait(false);
                    // A lambda service that returns null lets the next lambda service try.
                    if (expr != null) return expr;
                }
                catch (Exception e)
                {
                    Serilog.Log.Logger.Warning(e, "Error building expression for {TypeName} using {ServiceName}", lambdaRule.GetType().Name,
                        srv.GetType().Name);
                }
            }

            throw new NotImplementedException(
                $"Cann't build {lambdaRule.GetType().Name} there is no service to build this instance");
        }

        // Object-initializer payloads go to their own builder services. Their services can build
        // only what the earlier checks left unmatched.
        if (value_ is IHasCommonLinqInitObjectExpression initObjectRule)
        {
            var srvs = context.Services.GetServices<ICommonLinqInitObjectExpressionBuilderService>().Where(s => s.CanBuildExpression(context, initObjectRule));
            foreach (var srv in srvs)
            {
                try
                {
                    var expr = await srv.BuildExpressionAsync(context, initObjectRule, cancellationToken).ConfigureAwait(false);
                    // The first init-object service with a non-null result decides the expression.
                    if (expr != null) return expr;
                }
                catch (Exception e)
                {
                    Serilog.Log.Logger.Warning(e, "Error building expression for {TypeName} using {ServiceName}", initObjectRule.GetType().Name,
                        srv.GetType().Name);
                }
            }

            throw new NotImplementedException(
                $"Cann't build {initObjectRule.GetType().Name} there is no service to build this instance");
        }

        // The last marker interface. Like the custom-rule branch near the top, this one throws
        // when no service succeeds, so a payload that reaches here and fails never gets to the
        // ValueCase switch.
        if (value_ is IHasCommonLinqExpressionCustomRuleAny customRuleAny)
        {
            // Only ICommonLinqExpressionCustomRuleAnyBuilderService registrations are asked,
            // lazily as in the other branches.
            var srvs = context.Services.GetServices<ICommonLinqExpressionCustomRuleAnyBuilderService>().Where(s => s.CanBuildExpression(context, customRuleAny));
            foreach (var srv in srvs)
            {
                try
                {
                    var expr = await srv.BuildExpressionAsync(context, customRuleAny, cancellationToken).ConfigureAwait(false);
                    if (expr != null) return expr;
                }
                catch (Exception e)
                {
                    Serilog.Log.Logger.Warning(e, "Error building expression for {TypeName} using {ServiceName}", customRuleAny.GetType().Name,
                        srv.GetType().Name);
                }
            }

            // The message names the payload's runtime type, not the interface, so two payload
            // classes that share this interface are still told apart.
            throw new NotImplementedException(
                $"Cann't build {customRuleAny.GetType().Name} there is no service to build this instance");
        }

        // Reached when value_ implements no interface above, including when it is null for None.
        // Parameter, formula and predicate strings are awaited through RuleBuilder. Plain numbers,
        // bool and string use BuildExprTyped. Decimal, char, date-time, offset, time-span and guid
        // text each have a dedicated builder. Byte, sbyte, short and ushort are kept as int or
        // uint and narrowed here with casts that keep only the low bits when overflow checking is
        // off; for example, 300 becomes 44 as a byte. Wrapper cases keep null as a null nullable.
        return ValueCase switch
        {
            ValueOneofCase.ExprParam => await context.RuleBuilder.BuildExprParamAsync(ExprParam, context, cancellationToken).ConfigureAwait(false),

            ValueOneofCase.ExprFormula => await context.RuleBuilder.BuildExprFormulaAsync(ExprFormula, context, cancellationToken).ConfigureAwait(false),

            ValueOneofCase.ExprPredicate => await context.RuleBuilder.BuildExprPredicateAsync(ExprPredicate, context, cancellationToken).ConfigureAwait(false),

            ValueOneofCase.ExprBool => context.RuleBuilder.BuildExprTyped(ExprBool),
            ValueOneofCase.ExprByte => context.RuleBuilder.BuildExprTyped((byte)ExprByte),
            ValueOneofCase.ExprSbyte => context.RuleBuilder.BuildExprTyped((sbyte)ExprSbyte),
            ValueOneofCase.ExprShort => context.RuleBuilder.BuildExprTyped((short)ExprShort),
            ValueOneofCase.ExprUshort => context.RuleBuilder.BuildExprTyped((ushort)ExprUshort),
            ValueOneofCase.ExprInt32 => context.RuleBuilder.BuildExprTyped(ExprInt32),
            ValueOneofCase.ExprUint32 => context.RuleBuilder.BuildExprTyped(ExprUint32),
            ValueOneofCase.ExprInt64 => context.RuleBuilder.BuildExprTyped(ExprInt64),
            ValueOneofCase.ExprUint64 => context.RuleBuilder.BuildExprTyped(ExprUint64),
            ValueOneofCase.ExprFloat => context.RuleBuilder.BuildExprTyped(ExprFloat),
            ValueOneofCase.ExprDouble => context.RuleBuilder.BuildExprTyped(ExprDouble),
            ValueOneofCase.ExprDecimal => context.RuleBuilder.BuildExprDecimal(ExprDecimal),
            ValueOneofCase.ExprChar => context.RuleBuilder.BuildExprChar(ExprChar),
            ValueOneofCase.ExprString => context.RuleBuilder.BuildExprTyped(ExprString),
            ValueOneofCase.ExprDatetime => context.RuleBuilder.BuildExprDatetime(ExprDatetime),
            ValueOneofCase.ExprDatetimeoffset => context.RuleBuilder.BuildExprDatetimeoffset(ExprDatetimeoffset),
            ValueOneofCase.ExprTimespan => context.RuleBuilder.BuildExprTimespan(ExprTimespan),
            ValueOneofCase.ExprGuid => context.RuleBuilder.BuildExprGuid(ExprGuid),

            ValueOneofCase.ExprBoolValue => context.RuleBuilder.BuildExprTyped(ExprBoolValue),
            ValueOneofCase.ExprByteValue => context.RuleBuilder.BuildExprTyped(ExprByteValue == null ? null : (byte?)ExprByteValue.Value),
            ValueOneofCase.ExprSbyteValue => context.RuleBuilder.BuildExprTyped(ExprSbyteValue == null ? null : (sbyte?)ExprSbyteValue.Value),
            ValueOneofCase.ExprShortValue => context.RuleBuilder.BuildExprTyped(ExprShortValue == null ? null : (short?)ExprShortValue.Value),
            ValueOneofCase.ExprUshortValue => context.RuleBuilder.BuildExprTyped(ExprUshortValue == null ? null : (ushort?)ExprUshortValue.Value),
            ValueOneofCase.ExprInt32Value => context.RuleBuilder.BuildExprTyped(ExprInt32Value),
            ValueOneofCase.ExprUint32Value => context.RuleBuilder.BuildExprTyped(ExprUint32Value),
            ValueOneofCase.ExprInt64Value => context.RuleBuilder.BuildExprTyped(ExprInt64Value),
            ValueOneofCase.ExprUint64Value => context.RuleBuilder.BuildExprTyped(ExprUint64Value),
            ValueOneofCase.ExprFloatValue => context.RuleBuilder.BuildExprTyped(ExprFloatValue),
            ValueOneofCase.ExprDoubleValue => context.RuleBuilder.BuildExprTyped(ExprDoubleValue),
            ValueOneofCase.ExprDecimalValue => context.RuleBuilder.BuildExprDecimalValue(ExprDecimalValue),
            ValueOneofCase.ExprCharValue => context.RuleBuilder.BuildExprCharValue(ExprCharValue),
            ValueOneofCase.ExprStringValue => context.RuleBuilder.BuildExprTyped(ExprStringValue),
            ValueOneofCase.ExprDatetimeValue => context.RuleBuilder.BuildExprDatetimeValue(ExprDatetimeValue),
            ValueOneofCase.ExprDatetimeoffsetValue => context.RuleBuilder.BuildExprDatetimeoffsetValue(ExprDatetimeoffsetValue),
            ValueOneofCase.ExprTimespanValue => context.RuleBuilder.BuildExprTimespanValue(ExprTimespanValue),
            ValueOneofCase.ExprGuidValue => context.RuleBuilder.BuildExprGuidValue(ExprGuidValue),

            _ => null
        };
    }

    /// <summary>
    /// One shared parser for all parsing of this type. Its factory makes an empty message each
    /// time, and parsing then merges wire data into that message.
    /// </summary>
    private static readonly MessageParser<CommonLinqExpression> _parser = new MessageParser<CommonLinqExpression>(() => new CommonLinqExpression());

    /// <summary>
    /// Holds fields read from the wire whose tags are not listed in InternalMergeFrom. They are
    /// written back on serialization and count in equality, hashing and size.
    /// </summary>
    private UnknownFieldSet _unknownFields;

    /// <summary>
    /// Entry point for parsing this message from bytes or streams through the shared parser above.
    /// </summary>
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public static MessageParser<CommonLinqExpression> Parser => _parser;

    /// <summary>
    /// Picks this message's descriptor by its position in the file descriptor's MessageTypes. The
    /// index must match that position, or reflection-based code such as JsonFormatter in ToString
    /// would see a different message's schema.
    /// </summary>
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public static MessageDescriptor Descriptor => CommonLinqDtoReflection.Descriptor.MessageTypes[19];

    /// <summary>
    /// Explicit IMessage member that forwards to the static descriptor, so code that holds the
    /// message only as IMessage can still reflect over it.
    /// </summary>
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    MessageDescriptor IMessage.Descriptor => Descriptor;

    /// <summary>
    /// Leaves valueCase_ at None and value_ null. An empty message builds to null in
    /// BuildExpressionAsync and writes no known fields.
    /// </summary>
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public CommonLinqExpression()
    {
    }

    /// <summary>
    /// Makes an independent copy. Message payloads are cloned, so changes to the copy's
    /// sub-messages do not reach the source. Strings are immutable and boxed numbers are never
    /// changed in place, so those are assigned directly.
    /// </summary>
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public CommonLinqExpression(CommonLinqExpression other) : this()
    {
        // Only the source's active case is copied. For None no branch matches and the copy stays
        // empty apart from unknown fields.
        switch (other.ValueCase)
        {
            // String cases go through the normal setter, which sets valueCase_ as a side effect,
            // so the copy ends with the same case as the source.
            case ValueOneofCase.ExprParam:
                ExprParam = other.ExprParam;
                break;
            case ValueOneofCase.ExprFormula:
                ExprFormula = other.ExprFormula;
                break;
            case ValueOneofCase.ExprPredicate:
                ExprPredicate = other.ExprPredicate;
                break;
            // Message cases call Clone rather than sharing the reference, because MergeFrom later
            // changes such sub-messages in place.
            case ValueOneofCase.ExprRule:
                ExprRule = other.ExprRule.Clone();
                break;
            case ValueOneofCase.ExprRuleSet:
                ExprRuleSet = other.ExprRuleSet.Clone();
                break;
            case ValueOneofCase.ExprRl:
                ExprRl = other.ExprRl.Clone();
                break;
            case ValueOneofCase.ExprCond:
                ExprCond = other.ExprCond.Clone();
                break;
            case ValueOneofCase.ExprFuncCall:
                ExprFuncCall = other.ExprFuncCall.Clone();
                break;
            case ValueOneofCase.ExprMethodCall:
                ExprMethodCall = other.ExprMethodCall.Clone();
                break;
            case ValueOneofCase.ExprLambda:
                ExprLambda = other.ExprLambda.Clone();
                break;
            case ValueOneofCase.ExprInitObj:
                ExprInitObj = other.ExprInitObj.Clone();
                break;
            case ValueOneofCase.ExprCustomRule:
                ExprCustomRule = other.ExprCustomRule.Clone();
                break;
            case ValueOneofCase.ExprCustomRuleAny:
                ExprCustomRuleAny = other.ExprCustomRuleAny.Clone();
                break;
            case ValueOneofCase.ExprRules2:
                ExprRules2 = other.ExprRules2.Clone();
                break;
            case ValueOneofCase.ExprRules3:
                ExprRules3 = other.ExprRules3.Clone();
                break;
            case ValueOneofCase.ExprRules4:
                ExprRules4 = other.ExprRules4.Clone();
                break;
            case ValueOneofCase.ExprRules5:
                ExprRules5 = other.ExprRules5.Clone();
                break;
            case ValueOneofCase.ExprRules6:
                ExprRules6 = other.ExprRules6.Clone();
                break;
            case ValueOneofCase.ExprRules7:
                ExprRules7 = other.ExprRules7.Clone();
                break;
            // For wrapper cases the source getter cannot return null here: the setters turn null
            // into None, so an active wrapper case always holds a value.
            case ValueOneofCase.ExprBoolValue:
                ExprBoolValue = other.ExprBoolValue;
                break;
            case ValueOneofCase.ExprByteValue:
                ExprByteValue = other.ExprByteValue;
                break;
            case ValueOneofCase.ExprSbyteValue:
                ExprSbyteValue = other.ExprSbyteValue;
                break;
            case ValueOneofCase.ExprShortValue:
                ExprShortValue = other.ExprShortValue;
                break;
            case ValueOneofCase.ExprUshortValue:
                ExprUshortValue = other.ExprUshortValue;
                break;
            case ValueOneofCase.ExprInt32Value:
                ExprInt32Value = other.ExprInt32Value;
                break;
            case ValueOneofCase.ExprUint32Value:
                ExprUint32Value = other.ExprUint32Value;
                break;
            case ValueOneofCase.ExprInt64Value:
                ExprInt64Value = other.ExprInt64Value;
                break;
            case ValueOneofCase.ExprUint64Value:
                ExprUint64Value = other.ExprUint64Value;
                break;
            case ValueOneofCase.ExprFloatValue:
                ExprFloatValue = other.ExprFloatValue;
                break;
            case ValueOneofCase.ExprDoubleValue:
                ExprDoubleValue = other.ExprDoubleValue;
                break;
            case ValueOneofCase.ExprDecimalValue:
                ExprDecimalValue = other.ExprDecimalValue;
                break;
            case ValueOneofCase.ExprCharValue:
                ExprCharValue = other.ExprCharValue;
                break;
            case ValueOneofCase.ExprStringValue:
                ExprStringValue = other.ExprStringValue;
                break;
            case ValueOneofCase.ExprDatetimeValue:
                ExprDatetimeValue = other.ExprDatetimeValue;
                break;
            case ValueOneofCase.ExprDatetimeoffsetValue:
                ExprDatetimeoffsetValue = other.ExprDatetimeoffsetValue;
                break;
            case ValueOneofCase.ExprTimespanValue:
                ExprTimespanValue = other.ExprTimespanValue;
                break;
            case ValueOneofCase.ExprGuidValue:
                ExprGuidValue = other.ExprGuidValue;
                break;
            // Plain scalar cases copy the value even when it is false or zero. The setter still
            // selects the case, so the copy keeps an explicitly set zero.
            case ValueOneofCase.ExprBool:
                ExprBool = other.ExprBool;
                break;
            case ValueOneofCase.ExprByte:
                ExprByte = other.ExprByte;
                break;
            case ValueOneofCase.ExprSbyte:
                ExprSbyte = other.ExprSbyte;
                break;
            case ValueOneofCase.ExprShort:
                ExprShort = other.ExprShort;
                break;
            case ValueOneofCase.ExprUshort:
                ExprUshort = other.ExprUshort;
                break;
            case ValueOneofCase.ExprInt32:
                ExprInt32 = other.ExprInt32;
                break;
            case ValueOneofCase.ExprUint32:
                ExprUint32 = other.ExprUint32;
                break;
            case ValueOneofCase.ExprInt64:
                ExprInt64 = other.ExprInt64;
                break;
            case ValueOneofCase.ExprUint64:
                ExprUint64 = other.ExprUint64;
                break;
            case ValueOneofCase.ExprFloat:
                ExprFloat = other.ExprFloat;
                break;
            case ValueOneofCase.ExprDouble:
                ExprDouble = other.ExprDouble;
                break;
            case ValueOneofCase.ExprDecimal:
                ExprDecimal = other.ExprDecimal;
                break;
            case ValueOneofCase.ExprChar:
                ExprChar = other.ExprChar;
                break;
            case ValueOneofCase.ExprString:
                ExprString = other.ExprString;
                break;
            case ValueOneofCase.ExprDatetime:
                ExprDatetime = other.ExprDatetime;
                break;
            case ValueOneofCase.ExprDatetimeoffset:
                ExprDatetimeoffset = other.ExprDatetimeoffset;
                break;
            case ValueOneofCase.ExprTimespan:
                ExprTimespan = other.ExprTimespan;
                break;
            case ValueOneofCase.ExprGuid:
                ExprGuid = other.ExprGuid;
                break;
        }

        // Unknown fields are cloned too, so the copy keeps any unrecognized wire data and still
        // equals the source.
        _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
    }

    /// <summary>
    /// Delegates to the copy constructor, so the result is a deep copy that equals this message.
    /// </summary>
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public CommonLinqExpression Clone()
    {
        return new CommonLinqExpression(this);
    }

    /// <summary>
    /// Each field number is the wire identifier, and the matching ValueOneofCase member has the
    /// same value, which is why the enum values jump around.
    /// </summary>
    public const int ExprParamFieldNumber = 30;

    /// <summary>
    /// Reads "" when another case is active, so an empty result does not show whether this case is
    /// set; HasExprParam does. The setter throws ArgumentNullException on null, by way of
    /// CheckNotNull. Setting it drops whatever payload was there before.
    /// </summary>
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public string ExprParam
    {
        get => HasExprParam ? (string)value_ : "";
        set
        {
            value_ = ProtoPreconditions.CheckNotNull(value, "value");
            valueCase_ = ValueOneofCase.ExprParam;
        }
    }

    /// <summary>
    /// Presence follows valueCase_ only. An explicitly set empty string still counts as present, is
    /// written to the wire and is routed by BuildExpressionAsync to BuildExprParamAsync.
    /// </summary>
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public bool HasExprParam => valueCase_ == ValueOneofCase.ExprParam;

    /// <summary>
    /// Clears the whole oneof only when this case is active. Called while another case is set, it
    /// leaves that case alone.
    /// </summary>
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void ClearExprParam()
    {
        if (HasExprParam) ClearValue();
    }

    /// <summary>
    /// Field 31, the next string case after the parameter at 30. It has the same two-byte tag and
    /// is also sent to an async RuleBuilder method.
    /// </summary>
    public const int ExprFormulaFieldNumber = 31;

    /// <summary>
    /// Same null-rejecting setter and "" default as ExprParam; assigning it replaces any other
    /// payload.
    /// </summary>
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public string ExprFormula
    {
        get => HasExprFormula ? (string)value_ : "";
        set
        {
            value_ = ProtoPreconditions.CheckNotNull(value, "value");
            valueCase_ = ValueOneofCase.ExprFormula;
        }
    }

    /// <summary>
    /// True only while the formula case is active; an empty formula string still counts.
    /// </summary>
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public bool HasExprFormula => valueCase_ == ValueOneofCase.ExprFormula;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void ClearExprFormula()
    {
        if (HasExprFormula) ClearValue();
    }

    /// <summary>
    /// Field 32 is the last of the three text cases that BuildExpressionAsync awaits through
    /// RuleBuilder instead of building a constant.
    /// </summary>
    public const int ExprPredicateFieldNumber = 32;

    /// <summary>
    /// Reads "" unless this case is active; assigning switches the oneof to the predicate case.
    /// </summary>
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public string ExprPredicate
    {
        get => HasExprPredicate ? (string)value_ : "";
        set
        {
            value_ = ProtoPreconditions.CheckNotNull(value, "value");
            valueCase_ = ValueOneofCase.ExprPredicate;
        }
    }

    /// <summary>
    /// Presence test for the predicate case, used by Equals, GetHashCode, sizing and writing.
    /// </summary>
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public bool HasExprPredicate => valueCase_ == ValueOneofCase.ExprPredicate;

    /// <summary>
    /// Does nothing unless the predicate case is the active one.
    /// </summary>
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void ClearExprPredicate()
    {
        if (HasExprPredicate) ClearValue();
    }

    /// <summary>
    /// Fields 3 to 13 fit in a one-byte tag (field &lt;&lt; 3 | 2 stays under 128), which is why
    /// CalculateSize adds 1 for these message cases.
    /// </summary>
    public const int ExprRuleFieldNumber = 4;

    /// <summary>
    /// Returns null unless this case is active. Assigning null does not throw, unlike the string
    /// setters: it resets the oneof to None and so also drops any other case that was set.
    /// </summary>
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public CommonLinqExpressionRule ExprRule
    {
        get => valueCase_ == ValueOneofCase.ExprRule ? (CommonLinqExpressionRule)value_ : null;
        set
        {
            value_ = value;
            valueCase_ = value == null ? ValueOneofCase.None : ValueOneofCase.ExprRule;
        }
    }

    /// <summary>
    /// Field 3 sits below ExprRule's 4, and InternalWriteTo emits cases in field-number order, so
    /// this case's block comes first there.
    /// </summary>
    public const int ExprRuleSetFieldNumber = 3;

    /// <summary>
    /// Null in, None out, as with every message case. MergeFrom relies on the getter's null to know
    /// when to create a fresh payload.
    /// </summary>
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public CommonLinqExpressionRuleSet ExprRuleSet
    {
        get => valueCase_ == ValueOneofCase.ExprRuleSet ? (CommonLinqExpressionRuleSet)value_ : null;
        set
        {
            value_ = value;
            valueCase_ = value == null ? ValueOneofCase.None : ValueOneofCase.ExprRuleSet;
        }
    }

    /// <summary>
    /// Field 6 holds the left-right rules payload; its tag is 6 &lt;&lt; 3 | 2 = 50.
    /// </summary>
    public const int ExprRlFieldNumber = 6;

    /// <summary>
    /// Getter and setter behave like ExprRule: null when another case is active, and assigning null
    /// clears the oneof.
    /// </summary>
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public CommonLinqLeftRightRules ExprRl
    {
        get => valueCase_ == ValueOneofCase.ExprRl ? (CommonLinqLeftRightRules)value_ : null;
        set
        {
            value_ = value;
            valueCase_ = value == null ? ValueOneofCase.None : ValueOneofCase.ExprRl;
        }
    }

    /// <summary>
    /// Field 7, tag 58. It is one of the cases BuildExpressionAsync can reach through the
    /// conditional builder family if its type implements that interface.
    /// </summary>
    public const int ExprCondFieldNumber = 7;

    /// <summary>
    /// Returns the conditional payload only while the case is ExprCond; otherwise null.
    /// </summary>
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public CommonLinqConditionalExpression ExprCond
    {
        get => valueCase_ == ValueOneofCase.ExprCond ? (CommonLinqConditionalExpression)value_ : null;
        set
        {
            value_ = value;
            valueCase_ = value == null ? ValueOneofCase.None : ValueOneofCase.ExprCond;
        }
    }

    /// <summary>
    /// Field 8, tag 66, holds the function-call payload.
    /// </summary>
    public const int ExprFuncCallFieldNumber = 8;

    /// <summary>
    /// Assigning a non-null value selects this case and discards the old payload without merging
    /// it.
    /// </summary>
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public CommonLinqFunctionCallExpression ExprFuncCall
    {
        get => valueCase_ == ValueOneofCase.ExprFuncCall ? (CommonLinqFunctionCallExpression)value_ : null;
        set
        {
            value_ = value;
            valueCase_ = value == null ? ValueOneofCase.None : ValueOneofCase.ExprFuncCall;
        }
    }

    /// <summary>
    /// Field 9, tag 74, holds the method-call payload.
    /// </summary>
    public const int ExprMethodCallFieldNumber = 9;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public CommonLinqMethodCallExpression ExprMethodCall
    {
        get => valueCase_ == ValueOneofCase.ExprMethodCall ? (CommonLinqMethodCallExpression)value_ : null;
        set
        {
            value_ = value;
            valueCase_ = value == null ? ValueOneofCase.None : ValueOneofCase.ExprMethodCall;
        }
    }

    /// <summary>
    /// Field 10, tag 82, holds the lambda payload.
    /// </summary>
    public const int ExprLambdaFieldNumber = 10;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public CommonLinqLambdaExpression ExprLambda
    {
        get => valueCase_ == ValueOneofCase.ExprLambda ? (CommonLinqLambdaExpression)value_ : null;
        set
        {
            value_ = value;
            valueCase_ = value == null ? ValueOneofCase.None : ValueOneofCase.ExprLambda;
        }
    }

    /// <summary>
    /// Field 11, tag 90, holds the object-initializer payload.
    /// </summary>
    public const int ExprInitObjFieldNumber = 11;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public CommonLinqInitObjectExpression ExprInitObj
    {
        get => valueCase_ == ValueOneofCase.ExprInitObj ? (CommonLinqInitObjectExpression)value_ : null;
        set
        {
            value_ = value;
            valueCase_ = value == null ? ValueOneofCase.None : ValueOneofCase.ExprInitObj;
        }
    }

    /// <summary>
    /// Field 12, tag 98. The type is CommonLinqExpressionCustomRuleV1, as the property name does
    /// not show.
    /// </summary>
    public const int ExprCustomRuleFieldNumber = 12;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public CommonLinqExpressionCustomRuleV1 ExprCustomRule
    {
        get => valueCase_ == ValueOneofCase.ExprCustomRule ? (CommonLinqExpressionCustomRuleV1)value_ : null;
        set
        {
            value_ = value;
            valueCase_ = value == null ? ValueOneofCase.None : ValueOneofCase.ExprCustomRule;
        }
    }

    /// <summary>
    /// Field 13, tag 106, is the last one-byte-tag case.
    /// </summary>
    public const int ExprCustomRuleAnyFieldNumber = 13;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public CommonLinqExpressionCustomRuleAny ExprCustomRuleAny
    {
        get => valueCase_ == ValueOneofCase.ExprCustomRuleAny ? (CommonLinqExpressionCustomRuleAny)value_ : null;
        set
        {
            value_ = value;
            valueCase_ = value == null ? ValueOneofCase.None : ValueOneofCase.ExprCustomRuleAny;
        }
    }

    /// <summary>
    /// Fields 72 to 77 need two-byte tags. For example, 72 &lt;&lt; 3 | 2 = 578 is written as the
    /// varint bytes 194 and 4, because 578 = 4 * 128 + 66 and 66 with the continuation bit is 194.
    /// </summary>
    public const int ExprRules2FieldNumber = 72;

    /// <summary>
    /// Same null semantics as the other message cases; assigning null clears the oneof.
    /// </summary>
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public CommonLinqExpressionRules2 ExprRules2
    {
        get => valueCase_ == ValueOneofCase.ExprRules2 ? (CommonLinqExpressionRules2)value_ : null;
        set
        {
            value_ = value;
            valueCase_ = value == null ? ValueOneofCase.None : ValueOneofCase.ExprRules2;
        }
    }

    /// <summary>
    /// Field 73, tag 586, written as bytes 202 and 4.
    /// </summary>
    public const int ExprRules3FieldNumber = 73;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public CommonLinqExpressionRules3 ExprRules3
    {
        get => valueCase_ == ValueOneofCase.ExprRules3 ? (CommonLinqExpressionRules3)value_ : null;
        set
        {
            value_ = value;
            valueCase_ = value == null ? ValueOneofCase.None : ValueOneofCase.ExprRules3;
        }
    }

    /// <summary>
    /// Field 74, tag 594.
    /// </summary>
    public const int ExprRules4FieldNumber = 74;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public CommonLinqExpressionRules4 ExprRules4
    {
        get => valueCase_ == ValueOneofCase.ExprRules4 ? (CommonLinqExpressionRules4)value_ : null;
        set
        {
            value_ = value;
            valueCase_ = value == null ? ValueOneofCase.None : ValueOneofCase.ExprRules4;
        }
    }

    /// <summary>
    /// Field 75, tag 602.
    /// </summary>
    public const int ExprRules5FieldNumber = 75;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public CommonLinqExpressionRules5 ExprRules5
    {
        get => valueCase_ == ValueOneofCase.ExprRules5 ? (CommonLinqExpressionRules5)value_ : null;
        set
        {
            value_ = value;
            valueCase_ = value == null ? ValueOneofCase.None : ValueOneofCase.ExprRules5;
        }
    }

    /// <summary>
    /// Field 76, tag 610.
    /// </summary>
    public const int ExprRules6FieldNumber = 76;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public CommonLinqExpressionRules6 ExprRules6
    {
        get => valueCase_ == ValueOneofCase.ExprRules6 ? (CommonLinqExpressionRules6)value_ : null;
        set
        {
            value_ = value;
            valueCase_ = value == null ? ValueOneofCase.None : ValueOneofCase.ExprRules6;
        }
    }

    /// <summary>
    /// Field 77, tag 618, the highest message-case field.
    /// </summary>
    public const int ExprRules7FieldNumber = 77;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public CommonLinqExpressionRules7 ExprRules7
    {
        get => valueCase_ == ValueOneofCase.ExprRules7 ? (CommonLinqExpressionRules7)value_ : null;
        set
        {
            value_ = value;
            valueCase_ = value == null ? ValueOneofCase.None : ValueOneofCase.ExprRules7;
        }
    }

    /// <summary>
    /// Wrapper cases from field 512 hold nullable values, so an explicit zero or false is still a
    /// distinct payload. The setter maps null to None instead of throwing.
    /// </summary>
    public const int ExprBoolValueFieldNumber = 512;

    /// <summary>
    /// Wrapper codec whose tag is 512 &lt;&lt; 3 | 2 = 4098. A wrapper travels as a
    /// length-delimited sub-message holding the value.
    /// </summary>
    private static readonly FieldCodec<bool?> _oneof_exprBoolValue_codec = FieldCodec.ForStructWrapper<bool>(4098u);

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public bool? ExprBoolValue
    {
        get => valueCase_ == ValueOneofCase.ExprBoolValue ? (bool?)value_ : null;
        set
        {
            value_ = value;
            valueCase_ = value == null ? ValueOneofCase.None : ValueOneofCase.ExprBoolValue;
        }
    }

    /// <summary>
    /// Field 513 carries a byte as an Int32 wrapper.
    /// </summary>
    public const int ExprByteValueFieldNumber = 513;

    /// <summary>
    /// The codec's tag is 513 &lt;&lt; 3 | 2 = 4106; each later wrapper field adds 8 to the tag.
    /// </summary>
    private static readonly FieldCodec<int?> _oneof_exprByteValue_codec = FieldCodec.ForStructWrapper<int>(4106u);

    /// <summary>
    /// Typed int?, so any int is accepted here. Narrowing to byte? happens only when
    /// BuildExpressionAsync builds the constant.
    /// </summary>
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public int? ExprByteValue
    {
        get => valueCase_ == ValueOneofCase.ExprByteValue ? (int?)value_ : null;
        set
        {
            value_ = value;
            valueCase_ = value == null ? ValueOneofCase.None : ValueOneofCase.ExprByteValue;
        }
    }

    public const int ExprSbyteValueFieldNumber = 514;

    /// <summary>
    /// Sbyte also travels as an Int32 wrapper; the tag 4114 is 514 &lt;&lt; 3 | 2.
    /// </summary>
    private static readonly FieldCodec<int?> _oneof_exprSbyteValue_codec = FieldCodec.ForStructWrapper<int>(4114u);

    /// <summary>
    /// Accepts any int; BuildExpressionAsync casts it to sbyte? when building.
    /// </summary>
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public int? ExprSbyteValue
    {
        get => valueCase_ == ValueOneofCase.ExprSbyteValue ? (int?)value_ : null;
        set
        {
            value_ = value;
            valueCase_ = value == null ? ValueOneofCase.None : ValueOneofCase.ExprSbyteValue;
        }
    }

    public const int ExprShortValueFieldNumber = 515;

    /// <summary>
    /// Short also travels as an Int32 wrapper; the tag 4122 is 515 &lt;&lt; 3 | 2.
    /// </summary>
    private static readonly FieldCodec<int?> _oneof_exprShortValue_codec = FieldCodec.ForStructWrapper<int>(4122u);

    /// <summary>
    /// Accepts any int; BuildExpressionAsync casts it to short? when building.
    /// </summary>
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public int? ExprShortValue
    {
        get => valueCase_ == ValueOneofCase.ExprShortValue ? (int?)value_ : null;
        set
        {
            value_ = value;
            valueCase_ = value == null ? ValueOneofCase.None : ValueOneofCase.ExprShortValue;
        }
    }

    public const int ExprUshortValueFieldNumber = 516;

    /// <summary>
    /// Ushort travels as a UInt32 wrapper, so the property is uint? and BuildExpressionAsync
    /// narrows it to ushort?.
    /// </summary>
    private static readonly FieldCodec<uint?> _oneof_exprUshortValue_codec = FieldCodec.ForStructWrapper<uint>(4130u);

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public uint? ExprUshortValue
    {
        get => valueCase_ == ValueOneofCase.ExprUshortValue ? (uint?)value_ : null;
        set
        {
            value_ = value;
            valueCase_ = value == null ? ValueOneofCase.None : ValueOneofCase.ExprUshortValue;
        }
    }

    public const int ExprInt32ValueFieldNumber = 517;

    /// <summary>
    /// Tag 4138 is 517 &lt;&lt; 3 | 2. The value goes to BuildExprTyped as int? without narrowing.
    /// </summary>
    private static readonly FieldCodec<int?> _oneof_exprInt32Value_codec = FieldCodec.ForStructWrapper<int>(4138u);

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public int? ExprInt32Value
    {
        get => valueCase_ == ValueOneofCase.ExprInt32Value ? (int?)value_ : null;
        set
        {
            value_ = value;
            valueCase_ = value == null ? ValueOneofCase.None : ValueOneofCase.ExprInt32Value;
        }
    }

    public const int ExprUint32ValueFieldNumber = 518;

    /// <summary>
    /// Tag 4146 is 518 &lt;&lt; 3 | 2.
    /// </summary>
    private static readonly FieldCodec<uint?> _oneof_exprUint32Value_codec = FieldCodec.ForStructWrapper<uint>(4146u);

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public uint? ExprUint32Value
    {
        get => valueCase_ == ValueOneofCase.ExprUint32Value ? (uint?)value_ : null;
        set
        {
            value_ = value;
            valueCase_ = value == null ? ValueOneofCase.None : ValueOneofCase.ExprUint32Value;
        }
    }

    public const int ExprInt64ValueFieldNumber = 519;

    /// <summary>
    /// Tag 4154 is 519 &lt;&lt; 3 | 2.
    /// </summary>
    private static readonly FieldCodec<long?> _oneof_exprInt64Value_codec = FieldCodec.ForStructWrapper<long>(4154u);

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public long? ExprInt64Value
    {
        get => valueCase_ == ValueOneofCase.ExprInt64Value ? (long?)value_ : null;
        set
        {
            value_ = value;
            valueCase_ = value == null ? ValueOneofCase.None : ValueOneofCase.ExprInt64Value;
        }
    }

    public const int ExprUint64ValueFieldNumber = 520;

    /// <summary>
    /// Tag 4162 is 520 &lt;&lt; 3 | 2.
    /// </summary>
    private static readonly FieldCodec<ulong?> _oneof_exprUint64Value_codec = FieldCodec.ForStructWrapper<ulong>(4162u);

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public ulong? ExprUint64Value
    {
        get => valueCase_ == ValueOneofCase.ExprUint64Value ? (ulong?)value_ : null;
        set
        {
            value_ = value;
            valueCase_ = value == null ? ValueOneofCase.None : ValueOneofCase.ExprUint64Value;
        }
    }

    public const int ExprFloatValueFieldNumber = 521;

    /// <summary>
    /// Float wrapper, tag 4170 is 521 &lt;&lt; 3 | 2. Equality for this case compares bits, not the
    /// == operator.
    /// </summary>
    private static readonly FieldCodec<float?> _oneof_exprFloatValue_codec = FieldCodec.ForStructWrapper<float>(4170u);

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public float? ExprFloatValue
    {
        get => valueCase_ == ValueOneofCase.ExprFloatValue ? (float?)value_ : null;
        set
        {
            value_ = value;
            valueCase_ = value == null ? ValueOneofCase.None : ValueOneofCase.ExprFloatValue;
        }
    }

    public const int ExprDoubleValueFieldNumber = 522;

    /// <summary>
    /// Double wrapper, tag 4178 is 522 &lt;&lt; 3 | 2, also compared bitwise.
    /// </summary>
    private static readonly FieldCodec<double?> _oneof_exprDoubleValue_codec = FieldCodec.ForStructWrapper<double>(4178u);

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public double? ExprDoubleValue
    {
        get => valueCase_ == ValueOneofCase.ExprDoubleValue ? (double?)value_ : null;
        set
        {
            value_ = value;
            valueCase_ = value == null ? ValueOneofCase.None : ValueOneofCase.ExprDoubleValue;
        }
    }

    /// <summary>
    /// Decimal, char, date-time, offset, time-span and guid wrappers are all carried as strings, so
    /// these properties accept any text. Turning the text into the target type is left to the
    /// matching RuleBuilder call in BuildExpressionAsync.
    /// </summary>
    public const int ExprDecimalValueFieldNumber = 523;

    /// <summary>
    /// Class wrapper for a string value, tag 4186 is 523 &lt;&lt; 3 | 2.
    /// </summary>
    private static readonly FieldCodec<string> _oneof_exprDecimalValue_codec = FieldCodec.ForClassWrapper<string>(4186u);

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public string ExprDecimalValue
    {
        get => valueCase_ == ValueOneofCase.ExprDecimalValue ? (string)value_ : null;
        set
        {
            value_ = value;
            valueCase_ = value == null ? ValueOneofCase.None : ValueOneofCase.ExprDecimalValue;
        }
    }

    public const int ExprCharValueFieldNumber = 524;

    /// <summary>
    /// The char wrapper is a string, so a value can hold more than one character; what happens to
    /// that is up to BuildExprCharValue.
    /// </summary>
    private static readonly FieldCodec<string> _oneof_exprCharValue_codec = FieldCodec.ForClassWrapper<string>(4194u);

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public string ExprCharValue
    {
        get => valueCase_ == ValueOneofCase.ExprCharValue ? (string)value_ : null;
        set
        {
            value_ = value;
            valueCase_ = value == null ? ValueOneofCase.None : ValueOneofCase.ExprCharValue;
        }
    }

    public const int ExprStringValueFieldNumber = 525;

    /// <summary>
    /// String wrapper, tag 4202. Unlike ExprString, null here clears the oneof instead of throwing.
    /// </summary>
    private static readonly FieldCodec<string> _oneof_exprStringValue_codec = FieldCodec.ForClassWrapper<string>(4202u);

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public string ExprStringValue
    {
        get => valueCase_ == ValueOneofCase.ExprStringValue ? (string)value_ : null;
        set
        {
            value_ = value;
            valueCase_ = value == null ? ValueOneofCase.None : ValueOneofCase.ExprStringValue;
        }
    }

    public const int ExprDatetimeValueFieldNumber = 526;

    /// <summary>
    /// Date-time text as a string wrapper, tag 4210 is 526 &lt;&lt; 3 | 2.
    /// </summary>
    private static readonly FieldCodec<string> _oneof_exprDatetimeValue_codec = FieldCodec.ForClassWrapper<string>(4210u);

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public string ExprDatetimeValue
    {
        get => valueCase_ == ValueOneofCase.ExprDatetimeValue ? (string)value_ : null;
        set
        {
            value_ = value;
            valueCase_ = value == null ? ValueOneofCase.None : ValueOneofCase.ExprDatetimeValue;
        }
    }

    public const int ExprDatetimeoffsetValueFieldNumber = 527;

    /// <summary>
    /// Date-time-offset text as a string wrapper, tag 4218 is 527 &lt;&lt; 3 | 2.
    /// </summary>
    private static readonly FieldCodec<string> _oneof_exprDatetimeoffsetValue_codec = FieldCodec.ForClassWrapper<string>(4218u);

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public string ExprDatetimeoffsetValue
    {
        get => valueCase_ == ValueOneofCase.ExprDatetimeoffsetValue ? (string)value_ : null;
        set
        {
            value_ = value;
            valueCase_ = value == null ? ValueOneofCase.None : ValueOneofCase.ExprDatetimeoffsetValue;
        }
    }

    public const int ExprTimespanValueFieldNumber = 528;

    /// <summary>
    /// Time-span text as a string wrapper, tag 4226 is 528 &lt;&lt; 3 | 2.
    /// </summary>
    private static readonly FieldCodec<string> _oneof_exprTimespanValue_codec = FieldCodec.ForClassWrapper<string>(4226u);

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public string ExprTimespanValue
    {
        get => valueCase_ == ValueOneofCase.ExprTimespanValue ? (string)value_ : null;
        set
        {
            value_ = value;
            valueCase_ = value == null ? ValueOneofCase.None : ValueOneofCase.ExprTimespanValue;
        }
    }

    public const int ExprGuidValueFieldNumber = 529;

    /// <summary>
    /// Guid text as a string wrapper, tag 4234 is 529 &lt;&lt; 3 | 2.
    /// </summary>
    private static readonly FieldCodec<string> _oneof_exprGuidValue_codec = FieldCodec.ForClassWrapper<string>(4234u);

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public string ExprGuidValue
    {
        get => valueCase_ == ValueOneofCase.ExprGuidValue ? (string)value_ : null;
        set
        {
            value_ = value;
            valueCase_ = value == null ? ValueOneofCase.None : ValueOneofCase.ExprGuidValue;
        }
    }

    /// <summary>
    /// Plain scalar cases from field 612 use varint or fixed encodings, not wrappers. The getter
    /// reads false or zero when another case is active, and the setter always selects the case, so
    /// assigning false still sets ExprBool and it is written to the wire.
    /// </summary>
    public const int ExprBoolFieldNumber = 612;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public bool ExprBool
    {
        get => HasExprBool ? (bool)value_ : false;
        set
        {
            value_ = value;
            valueCase_ = ValueOneofCase.ExprBool;
        }
    }

    /// <summary>
    /// The only way to tell an explicitly set false from an absent value, because the getter reads
    /// false in both situations.
    /// </summary>
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public bool HasExprBool => valueCase_ == ValueOneofCase.ExprBool;

    /// <summary>
    /// Clears the oneof only when the bool case is active.
    /// </summary>
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void ClearExprBool()
    {
        if (HasExprBool) ClearValue();
    }

    /// <summary>
    /// Byte travels as a plain int32 varint; tag 613 &lt;&lt; 3 | 0 = 4904.
    /// </summary>
    public const int ExprByteFieldNumber = 613;

    /// <summary>
    /// Typed int; BuildExpressionAsync narrows it with a byte cast, so the stored value may lie
    /// outside 0 to 255.
    /// </summary>
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public int ExprByte
    {
        get => HasExprByte ? (int)value_ : 0;
        set
        {
            value_ = value;
            valueCase_ = ValueOneofCase.ExprByte;
        }
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public bool HasExprByte => valueCase_ == ValueOneofCase.ExprByte;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void ClearExprByte()
    {
        if (HasExprByte) ClearValue();
    }

    /// <summary>
    /// Sbyte travels as int32; a negative value such as -1 costs ten varint bytes on the wire.
    /// </summary>
    public const int ExprSbyteFieldNumber = 614;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public int ExprSbyte
    {
        get => HasExprSbyte ? (int)value_ : 0;
        set
        {
            value_ = value;
            valueCase_ = ValueOneofCase.ExprSbyte;
        }
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public bool HasExprSbyte => valueCase_ == ValueOneofCase.ExprSbyte;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void ClearExprSbyte()
    {
        if (HasExprSbyte) ClearValue();
    }

    /// <summary>
    /// Short travels as int32, tag 4920.
    /// </summary>
    public const int ExprShortFieldNumber = 615;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public int ExprShort
    {
        get => HasExprShort ? (int)value_ : 0;
        set
        {
            value_ = value;
            valueCase_ = ValueOneofCase.ExprShort;
        }
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public bool HasExprShort => valueCase_ == ValueOneofCase.ExprShort;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void ClearExprShort()
    {
        if (HasExprShort) ClearValue();
    }

    /// <summary>
    /// Ushort travels as uint32 and is narrowed to ushort only when the expression is built.
    /// </summary>
    public const int ExprUshortFieldNumber = 616;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public uint ExprUshort
    {
        get => HasExprUshort ? (uint)value_ : 0u;
        set
        {
            value_ = value;
            valueCase_ = ValueOneofCase.ExprUshort;
        }
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public bool HasExprUshort => valueCase_ == ValueOneofCase.ExprUshort;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void ClearExprUshort()
    {
        if (HasExprUshort) ClearValue();
    }

    /// <summary>
    /// Int32 case, tag 4936; it is passed to BuildExprTyped without any cast.
    /// </summary>
    public const int ExprInt32FieldNumber = 617;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public int ExprInt32
    {
        get => HasExprInt32 ? (int)value_ : 0;
        set
        {
            value_ = value;
            valueCase_ = ValueOneofCase.ExprInt32;
        }
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public bool HasExprInt32 => valueCase_ == ValueOneofCase.ExprInt32;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void ClearExprInt32()
    {
        if (HasExprInt32) ClearValue();
    }

    /// <summary>
    /// Uint32 case, tag 4944, written as an unsigned varint.
    /// </summary>
    public const int ExprUint32FieldNumber = 618;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public uint ExprUint32
    {
        get => HasExprUint32 ? (uint)value_ : 0u;
        set
        {
            value_ = value;
            valueCase_ = ValueOneofCase.ExprUint32;
        }
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public bool HasExprUint32 => valueCase_ == ValueOneofCase.ExprUint32;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void ClearExprUint32()
    {
        if (HasExprUint32) ClearValue();
    }

    /// <summary>
    /// Int64 case, tag 4952.
    /// </summary>
    public const int ExprInt64FieldNumber = 619;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public long ExprInt64
    {
        get => HasExprInt64 ? (long)value_ : 0L;
        set
        {
            value_ = value;
            valueCase_ = ValueOneofCase.ExprInt64;
        }
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public bool HasExprInt64 => valueCase_ == ValueOneofCase.ExprInt64;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void ClearExprInt64()
    {
        if (HasExprInt64) ClearValue();
    }

    /// <summary>
    /// Uint64 case, tag 4960.
    /// </summary>
    public const int ExprUint64FieldNumber = 620;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public ulong ExprUint64
    {
        get => HasExprUint64 ? (ulong)value_ : 0UL;
        set
        {
            value_ = value;
            valueCase_ = ValueOneofCase.ExprUint64;
        }
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public bool HasExprUint64 => valueCase_ == ValueOneofCase.ExprUint64;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void ClearExprUint64()
    {
        if (HasExprUint64) ClearValue();
    }

    /// <summary>
    /// Float uses wire type 5, fixed 32-bit, so its tag is 621 &lt;&lt; 3 | 5 = 4973 and its size
    /// is always four bytes.
    /// </summary>
    public const int ExprFloatFieldNumber = 621;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public float ExprFloat
    {
        get => HasExprFloat ? (float)value_ : 0F;
        set
        {
            value_ = value;
            valueCase_ = ValueOneofCase.ExprFloat;
        }
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public bool HasExprFloat => valueCase_ == ValueOneofCase.ExprFloat;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void ClearExprFloat()
    {
        if (HasExprFloat) ClearValue();
    }

    /// <summary>
    /// Double uses wire type 1, fixed 64-bit: 622 &lt;&lt; 3 | 1 = 4977, always eight bytes.
    /// </summary>
    public const int ExprDoubleFieldNumber = 622;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public double ExprDouble
    {
        get => HasExprDouble ? (double)value_ : 0D;
        set
        {
            value_ = value;
            valueCase_ = ValueOneofCase.ExprDouble;
        }
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public bool HasExprDouble => valueCase_ == ValueOneofCase.ExprDouble;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void ClearExprDouble()
    {
        if (HasExprDouble) ClearValue();
    }

    /// <summary>
    /// Decimal as text. The setter rejects null with ArgumentNullException, unlike
    /// ExprDecimalValue, which treats null as clearing.
    /// </summary>
    public const int ExprDecimalFieldNumber = 623;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public string ExprDecimal
    {
        get => HasExprDecimal ? (string)value_ : "";
        set
        {
            value_ = ProtoPreconditions.CheckNotNull(value, "value");
            valueCase_ = ValueOneofCase.ExprDecimal;
        }
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public bool HasExprDecimal => valueCase_ == ValueOneofCase.ExprDecimal;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void ClearExprDecimal()
    {
        if (HasExprDecimal) ClearValue();
    }

    /// <summary>
    /// Char as text, with the same null-rejecting setter; the text goes to BuildExprChar unchanged.
    /// </summary>
    public const int ExprCharFieldNumber = 624;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public string ExprChar
    {
        get => HasExprChar ? (string)value_ : "";
        set
        {
            value_ = ProtoPreconditions.CheckNotNull(value, "value");
            valueCase_ = ValueOneofCase.ExprChar;
        }
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public bool HasExprChar => valueCase_ == ValueOneofCase.ExprChar;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void ClearExprChar()
    {
        if (HasExprChar) ClearValue();
    }

    /// <summary>
    /// Plain string constant; an empty string is a valid, present payload once HasExprString is
    /// true.
    /// </summary>
    public const int ExprStringFieldNumber = 625;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public string ExprString
    {
        get => HasExprString ? (string)value_ : "";
        set
        {
            value_ = ProtoPreconditions.CheckNotNull(value, "value");
            valueCase_ = ValueOneofCase.ExprString;
        }
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public bool HasExprString => valueCase_ == ValueOneofCase.ExprString;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void ClearExprString()
    {
        if (HasExprString) ClearValue();
    }

    /// <summary>
    /// Date-time as text, handed to BuildExprDatetime as-is.
    /// </summary>
    public const int ExprDatetimeFieldNumber = 626;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public string ExprDatetime
    {
        get => HasExprDatetime ? (string)value_ : "";
        set
        {
            value_ = ProtoPreconditions.CheckNotNull(value, "value");
            valueCase_ = ValueOneofCase.ExprDatetime;
        }
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public bool HasExprDatetime => valueCase_ == ValueOneofCase.ExprDatetime;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void ClearExprDatetime()
    {
        if (HasExprDatetime) ClearValue();
    }

    /// <summary>
    /// Date-time-offset as text, handed to BuildExprDatetimeoffset as-is.
    /// </summary>
    public const int ExprDatetimeoffsetFieldNumber = 627;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public string ExprDatetimeoffset
    {
        get => HasExprDatetimeoffset ? (string)value_ : "";
        set
        {
            value_ = ProtoPreconditions.CheckNotNull(value, "value");
            valueCase_ = ValueOneofCase.ExprDatetimeoffset;
        }
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public bool HasExprDatetimeoffset => valueCase_ == ValueOneofCase.ExprDatetimeoffset;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void ClearExprDatetimeoffset()
    {
        if (HasExprDatetimeoffset) ClearValue();
    }

    /// <summary>
    /// Time-span as text, handed to BuildExprTimespan as-is.
    /// </summary>
    public const int ExprTimespanFieldNumber = 628;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public string ExprTimespan
    {
        get => HasExprTimespan ? (string)value_ : "";
        set
        {
            value_ = ProtoPreconditions.CheckNotNull(value, "value");
            valueCase_ = ValueOneofCase.ExprTimespan;
        }
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public bool HasExprTimespan => valueCase_ == ValueOneofCase.ExprTimespan;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void ClearExprTimespan()
    {
        if (HasExprTimespan) ClearValue();
    }

    /// <summary>
    /// Guid as text, the highest field number, 629; its tag 5034 is 629 &lt;&lt; 3 | 2.
    /// </summary>
    public const int ExprGuidFieldNumber = 629;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public string ExprGuid
    {
        get => HasExprGuid ? (string)value_ : "";
        set
        {
            value_ = ProtoPreconditions.CheckNotNull(value, "value");
            valueCase_ = ValueOneofCase.ExprGuid;
        }
    }

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public bool HasExprGuid => valueCase_ == ValueOneofCase.ExprGuid;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void ClearExprGuid()
    {
        if (HasExprGuid) ClearValue();
    }

    /// <summary>
    /// The single storage slot for every case. Its runtime type depends on valueCase_: a string, a
    /// boxed bool or number, or a message. Every getter checks the case before casting, so casts
    /// through the getters always match.
    /// </summary>
    private object value_;

    /// <summary>
    /// Each member's value equals its field number, so (int)ValueCase is the active field number
    /// and None is 0. GetHashCode mixes this number into the hash.
    /// </summary>
    public enum ValueOneofCase
    {
        None = 0,
        ExprParam = 30,
        ExprFormula = 31,
        ExprPredicate = 32,
        ExprRule = 4,
        ExprRuleSet = 3,
        ExprRl = 6,
        ExprCond = 7,
        ExprFuncCall = 8,
        ExprMethodCall = 9,
        ExprLambda = 10,
        ExprInitObj = 11,
        ExprCustomRule = 12,
        ExprCustomRuleAny = 13,
        ExprRules2 = 72,
        ExprRules3 = 73,
        ExprRules4 = 74,
        ExprRules5 = 75,
        ExprRules6 = 76,
        ExprRules7 = 77,
        ExprBoolValue = 512,
        ExprByteValue = 513,
        ExprSbyteValue = 514,
        ExprShortValue = 515,
        ExprUshortValue = 516,
        ExprInt32Value = 517,
        ExprUint32Value = 518,
        ExprInt64Value = 519,
        ExprUint64Value = 520,
        ExprFloatValue = 521,
        ExprDoubleValue = 522,
        ExprDecimalValue = 523,
        ExprCharValue = 524,
        ExprStringValue = 525,
        ExprDatetimeValue = 526,
        ExprDatetimeoffsetValue = 527,
        ExprTimespanValue = 528,
        ExprGuidValue = 529,
        ExprBool = 612,
        ExprByte = 613,
        ExprSbyte = 614,
        ExprShort = 615,
        ExprUshort = 616,
        ExprInt32 = 617,
        ExprUint32 = 618,
        ExprInt64 = 619,
        ExprUint64 = 620,
        ExprFloat = 621,
        ExprDouble = 622,
        ExprDecimal = 623,
        ExprChar = 624,
        ExprString = 625,
        ExprDatetime = 626,
        ExprDatetimeoffset = 627,
        ExprTimespan = 628,
        ExprGuid = 629,
    }

    /// <summary>
    /// Must change together with value_. Every setter assigns both, and ClearValue resets both.
    /// </summary>
    private ValueOneofCase valueCase_ = ValueOneofCase.None;

    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public ValueOneofCase ValueCase => valueCase_;

    /// <summary>
    /// Restores the empty state of the default constructor. Each Clear method for a case calls it
    /// only when that case is active.
    /// </summary>
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void ClearValue()
    {
        valueCase_ = ValueOneofCase.None;
        value_ = null;
    }

    /// <summary>
    /// Any argument that is not a CommonLinqExpression becomes null through as, which the typed
    /// overload reports as not equal.
    /// </summary>
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public override bool Equals(object other)
    {
        return Equals(other as CommonLinqExpression);
    }

    /// <summary>
    /// Compares every case getter even though at most one case is active. Inactive getters give the
    /// same default on both sides, so only the active payloads can differ. The ValueCase check near
    /// the end separates messages whose getters all read alike: ExprInt32 set to 0 and an empty
    /// message both read 0 everywhere, but their cases are 617 and None.
    /// </summary>
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public bool Equals(CommonLinqExpression other)
    {
        if (ReferenceEquals(other, null)) return false;
        if (ReferenceEquals(other, this)) return true;
        if (ExprParam != other.ExprParam) return false;
        if (ExprFormula != other.ExprFormula) return false;
        if (ExprPredicate != other.ExprPredicate) return false;
        // Static object.Equals handles null on either side, which is what an inactive message case
        // reads.
        if (!Equals(ExprRule, other.ExprRule)) return false;
        if (!Equals(ExprRuleSet, other.ExprRuleSet)) return false;
        if (!Equals(ExprRl, other.ExprRl)) return false;
        if (!Equals(ExprCond, other.ExprCond)) return false;
        if (!Equals(ExprFuncCall, other.ExprFuncCall)) return false;
        if (!Equals(ExprMethodCall, other.ExprMethodCall)) return false;
        if (!Equals(ExprLambda, other.ExprLambda)) return false;
        if (!Equals(ExprInitObj, other.ExprInitObj)) return false;
        if (!Equals(ExprCustomRule, other.ExprCustomRule)) return false;
        if (!Equals(ExprCustomRuleAny, other.ExprCustomRuleAny)) return false;
        if (!Equals(ExprRules2, other.ExprRules2)) return false;
        if (!Equals(ExprRules3, other.ExprRules3)) return false;
        if (!Equals(ExprRules4, other.ExprRules4)) return false;
        if (!Equals(ExprRules5, other.ExprRules5)) return false;
        if (!Equals(ExprRules6, other.ExprRules6)) return false;
        if (!Equals(ExprRules7, other.ExprRules7)) return false;
        if (ExprBoolValue != other.ExprBoolValue) return false;
        if (ExprByteValue != other.ExprByteValue) return false;
        if (ExprSbyteValue != other.ExprSbyteValue) return false;
        if (ExprShortValue != other.ExprShortValue) return false;
        if (ExprUshortValue != other.ExprUshortValue) return false;
        if (ExprInt32Value != other.ExprInt32Value) return false;
        if (ExprUint32Value != other.ExprUint32Value) return false;
        if (ExprInt64Value != other.ExprInt64Value) return false;
        if (ExprUint64Value != other.ExprUint64Value) return false;
        // Bitwise comparers make NaN equal to an identical NaN and tell 0.0 apart from -0.0,
        // unlike ==. This keeps Equals in line with the hash code computed from the same bits.
        if (!ProtobufEqualityComparers.BitwiseNullableSingleEqualityComparer.Equals(ExprFloatValue, other.ExprFloatValue)) return false;
        if (!ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.Equals(ExprDoubleValue, other.ExprDoubleValue)) return false;
        if (ExprDecimalValue != other.ExprDecimalValue) return false;
        if (ExprCharValue != other.ExprCharValue) return false;
        if (ExprStringValue != other.ExprStringValue) return false;
        if (ExprDatetimeValue != other.ExprDatetimeValue) return false;
        if (ExprDatetimeoffsetValue != other.ExprDatetimeoffsetValue) return false;
        if (ExprTimespanValue != other.ExprTimespanValue) return false;
        if (ExprGuidValue != other.ExprGuidValue) return false;
        if (ExprBool != other.ExprBool) return false;
        if (ExprByte != other.ExprByte) return false;
        if (ExprSbyte != other.ExprSbyte) return false;
        if (ExprShort != other.ExprShort) return false;
        if (ExprUshort != other.ExprUshort) return false;
        if (ExprInt32 != other.ExprInt32) return false;
        if (ExprUint32 != other.ExprUint32) return false;
        if (ExprInt64 != other.ExprInt64) return false;
        if (ExprUint64 != other.ExprUint64) return false;
        if (!ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(ExprFloat, other.ExprFloat)) return false;
        if (!ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(ExprDouble, other.ExprDouble)) return false;
        if (ExprDecimal != other.ExprDecimal) return false;
        if (ExprChar != other.ExprChar) return false;
        if (ExprString != other.ExprString) return false;
        if (ExprDatetime != other.ExprDatetime) return false;
        if (ExprDatetimeoffset != other.ExprDatetimeoffset) return false;
        if (ExprTimespan != other.ExprTimespan) return false;
        if (ExprGuid != other.ExprGuid) return false;
        // Needed because payload comparison alone cannot separate a set default from an absent
        // case, as in the ExprInt32 example above.
        if (ValueCase != other.ValueCase) return false;
        // Unknown fields count too, so the same known payload with different unrecognized wire
        // data is unequal.
        return Equals(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Starts at 1, XORs in the active payload's hash, the case number and any unknown fields. For
    /// ExprInt32 = 5: 1 ^ 5 = 4, then 4 ^ 617 = 621. Equal messages share case, payload and unknown
    /// fields, so they hash alike.
    /// </summary>
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public override int GetHashCode()
    {
        int hash = 1;
        if (HasExprParam) hash ^= ExprParam.GetHashCode();
        if (HasExprFormula) hash ^= ExprFormula.GetHashCode();
        if (HasExprPredicate) hash ^= ExprPredicate.GetHashCode();
        if (valueCase_ == ValueOneofCase.ExprRule) hash ^= ExprRule.GetHashCode();
        if (valueCase_ == ValueOneofCase.ExprRuleSet) hash ^= ExprRuleSet.GetHashCode();
        if (valueCase_ == ValueOneofCase.ExprRl) hash ^= ExprRl.GetHashCode();
        if (valueCase_ == ValueOneofCase.ExprCond) hash ^= ExprCond.GetHashCode();
        if (valueCase_ == ValueOneofCase.ExprFuncCall) hash ^= ExprFuncCall.GetHashCode();
        if (valueCase_ == ValueOneofCase.ExprMethodCall) hash ^= ExprMethodCall.GetHashCode();
        if (valueCase_ == ValueOneofCase.ExprLambda) hash ^= ExprLambda.GetHashCode();
        if (valueCase_ == ValueOneofCase.ExprInitObj) hash ^= ExprInitObj.GetHashCode();
        if (valueCase_ == ValueOneofCase.ExprCustomRule) hash ^= ExprCustomRule.GetHashCode();
        if (valueCase_ == ValueOneofCase.ExprCustomRuleAny) hash ^= ExprCustomRuleAny.GetHashCode();
        if (valueCase_ == ValueOneofCase.ExprRules2) hash ^= ExprRules2.GetHashCode();
        if (valueCase_ == ValueOneofCase.ExprRules3) hash ^= ExprRules3.GetHashCode();
        if (valueCase_ == ValueOneofCase.ExprRules4) hash ^= ExprRules4.GetHashCode();
        if (valueCase_ == ValueOneofCase.ExprRules5) hash ^= ExprRules5.GetHashCode();
        if (valueCase_ == ValueOneofCase.ExprRules6) hash ^= ExprRules6.GetHashCode();
        if (valueCase_ == ValueOneofCase.ExprRules7) hash ^= ExprRules7.GetHashCode();
        if (valueCase_ == ValueOneofCase.ExprBoolValue) hash ^= ExprBoolValue.GetHashCode();
        if (valueCase_ == ValueOneofCase.ExprByteValue) hash ^= ExprByteValue.GetHashCode();
        if (valueCase_ == ValueOneofCase.ExprSbyteValue) hash ^= ExprSbyteValue.GetHashCode();
        if (valueCase_ == ValueOneofCase.ExprShortValue) hash ^= ExprShortValue.GetHashCode();
        if (valueCase_ == ValueOneofCase.ExprUshortValue) hash ^= ExprUshortValue.GetHashCode();
        if (valueCase_ == ValueOneofCase.ExprInt32Value) hash ^= ExprInt32Value.GetHashCode();
        if (valueCase_ == ValueOneofCase.ExprUint32Value) hash ^= ExprUint32Value.GetHashCode();
        if (valueCase_ == ValueOneofCase.ExprInt64Value) hash ^= ExprInt64Value.GetHashCode();
        if (valueCase_ == ValueOneofCase.ExprUint64Value) hash ^= ExprUint64Value.GetHashCode();
        // Uses the same bitwise comparers as Equals, so two NaNs that compare equal also hash
        // equal.
        if (valueCase_ == ValueOneofCase.ExprFloatValue) hash ^= ProtobufEqualityComparers.BitwiseNullableSingleEqualityComparer.GetHashCode(ExprFloatValue);
        if (valueCase_ == ValueOneofCase.ExprDoubleValue) hash ^= ProtobufEqualityComparers.BitwiseNullableDoubleEqualityComparer.GetHashCode(ExprDoubleValue);
        if (valueCase_ == ValueOneofCase.ExprDecimalValue) hash ^= ExprDecimalValue.GetHashCode();
        if (valueCase_ == ValueOneofCase.ExprCharValue) hash ^= ExprCharValue.GetHashCode();
        if (valueCase_ == ValueOneofCase.ExprStringValue) hash ^= ExprStringValue.GetHashCode();
        if (valueCase_ == ValueOneofCase.ExprDatetimeValue) hash ^= ExprDatetimeValue.GetHashCode();
        if (valueCase_ == ValueOneofCase.ExprDatetimeoffsetValue) hash ^= ExprDatetimeoffsetValue.GetHashCode();
        if (valueCase_ == ValueOneofCase.ExprTimespanValue) hash ^= ExprTimespanValue.GetHashCode();
        if (valueCase_ == ValueOneofCase.ExprGuidValue) hash ^= ExprGuidValue.GetHashCode();
        if (HasExprBool) hash ^= ExprBool.GetHashCode();
        if (HasExprByte) hash ^= ExprByte.GetHashCode();
        if (HasExprSbyte) hash ^= ExprSbyte.GetHashCode();
        if (HasExprShort) hash ^= ExprShort.GetHashCode();
        if (HasExprUshort) hash ^= ExprUshort.GetHashCode();
        if (HasExprInt32) hash ^= ExprInt32.GetHashCode();
        if (HasExprUint32) hash ^= ExprUint32.GetHashCode();
        if (HasExprInt64) hash ^= ExprInt64.GetHashCode();
        if (HasExprUint64) hash ^= ExprUint64.GetHashCode();
        if (HasExprFloat) hash ^= ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(ExprFloat);
        if (HasExprDouble) hash ^= ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(ExprDouble);
        if (HasExprDecimal) hash ^= ExprDecimal.GetHashCode();
        if (HasExprChar) hash ^= ExprChar.GetHashCode();
        if (HasExprString) hash ^= ExprString.GetHashCode();
        if (HasExprDatetime) hash ^= ExprDatetime.GetHashCode();
        if (HasExprDatetimeoffset) hash ^= ExprDatetimeoffset.GetHashCode();
        if (HasExprTimespan) hash ^= ExprTimespan.GetHashCode();
        if (HasExprGuid) hash ^= ExprGuid.GetHashCode();
        // Mixing in the case number keeps ExprInt32 = 0 (1 ^ 0 ^ 617 = 616) apart from an empty
        // message (1).
        hash ^= (int)valueCase_;
        if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
        return hash;
    }

    /// <summary>
    /// Returns the JSON diagnostic form, which the DebuggerDisplay attribute on the class also
    /// shows.
    /// </summary>
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public override string ToString()
    {
        return JsonFormatter.ToDiagnosticString(this);
    }

    /// <summary>
    /// Goes through WriteRawMessage, which ends in InternalWriteTo below.
    /// </summary>
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void WriteTo(CodedOutputStream output)
    {
        output.WriteRawMessage(this);
    }

    /// <summary>
    /// Writes at most one known field, chosen by valueCase_, in field-number order, then any
    /// unknown fields. Each WriteRawTag call emits the varint of field &lt;&lt; 3 | wire type
    /// worked out ahead of time: field 3, length-delimited, gives 3 &lt;&lt; 3 | 2 = 26, one byte.
    /// </summary>
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    void IBufferMessage.InternalWriteTo(ref WriteContext output)
    {
        if (valueCase_ == ValueOneofCase.ExprRuleSet)
        {
            // The tag for field 3, a length-delimited sub-message; WriteMessage then writes the
            // length prefix and the body.
            output.WriteRawTag(26);
            output.WriteMessage(ExprRuleSet);
        }
        if (valueCase_ == ValueOneofCase.ExprRule)
        {
            output.WriteRawTag(34);
            output.WriteMessage(ExprRule);
        }
        if (valueCase_ == ValueOneofCase.ExprRl)
        {
            output.WriteRawTag(50);
            output.WriteMessage(ExprRl);
        }
        if (valueCase_ == ValueOneofCase.ExprCond)
        {
            output.WriteRawTag(58);
            output.WriteMessage(ExprCond);
        }
        if (valueCase_ == ValueOneofCase.ExprFuncCall)
        {
            output.WriteRawTag(66);
            output.WriteMessage(ExprFuncCall);
        }
        if (valueCase_ == ValueOneofCase.ExprMethodCall)
        {
            output.WriteRawTag(74);
            output.WriteMessage(ExprMethodCall);
        }
        if (valueCase_ == ValueOneofCase.ExprLambda)
        {
            output.WriteRawTag(82);
            output.WriteMessage(ExprLambda);
        }
        if (valueCase_ == ValueOneofCase.ExprInitObj)
        {
            output.WriteRawTag(90);
            output.WriteMessage(ExprInitObj);
        }
        if (valueCase_ == ValueOneofCase.ExprCustomRule)
        {
            output.WriteRawTag(98);
            output.WriteMessage(ExprCustomRule);
        }
        if (valueCase_ == ValueOneofCase.ExprCustomRuleAny)
        {
            output.WriteRawTag(106);
            output.WriteMessage(ExprCustomRuleAny);
        }
        // Field 30: 30 << 3 | 2 = 242 needs two varint bytes. The low seven bits, 114, plus the
        // continuation bit make 242, and 242 >> 7 = 1 gives the second byte.
        if (HasExprParam)
        {
            output.WriteRawTag(242, 1);
            output.WriteString(ExprParam);
        }
        if (HasExprFormula)
        {
            output.WriteRawTag(250, 1);
            output.WriteString(ExprFormula);
        }
        if (HasExprPredicate)
        {
            output.WriteRawTag(130, 2);
            output.WriteString(ExprPredicate);
        }
        // Fields 72 to 77 follow the string cases here because their field numbers are higher.
        if (valueCase_ == ValueOneofCase.ExprRules2)
        {
            output.WriteRawTag(194, 4);
            output.WriteMessage(ExprRules2);
        }
        if (valueCase_ == ValueOneofCase.ExprRules3)
        {
            output.WriteRawTag(202, 4);
            output.WriteMessage(ExprRules3);
        }
        if (valueCase_ == ValueOneofCase.ExprRules4)
        {
            output.WriteRawTag(210, 4);
            output.WriteMessage(ExprRules4);
        }
        if (valueCase_ == ValueOneofCase.ExprRules5)
        {
            output.WriteRawTag(218, 4);
            output.WriteMessage(ExprRules5);
        }
        if (valueCase_ == ValueOneofCase.ExprRules6)
        {
            output.WriteRawTag(226, 4);
            output.WriteMessage(ExprRules6);
        }
        if (valueCase_ == ValueOneofCase.ExprRules7)
        {
            output.WriteRawTag(234, 4);
            output.WriteMessage(ExprRules7);
        }
        // Wrapper cases hand both the tag and the body to their codecs, which write the value as a
        // nested wrapper message.
        if (valueCase_ == ValueOneofCase.ExprBoolValue) _oneof_exprBoolValue_codec.WriteTagAndValue(ref output, (bool?)value_);
        if (valueCase_ == ValueOneofCase.ExprByteValue) _oneof_exprByteValue_codec.WriteTagAndValue(ref output, (int?)value_);
        if (valueCase_ == ValueOneofCase.ExprSbyteValue) _oneof_exprSbyteValue_codec.WriteTagAndValue(ref output, (int?)value_);
        if (valueCase_ == ValueOneofCase.ExprShortValue) _oneof_exprShortValue_codec.WriteTagAndValue(ref output, (int?)value_);
        if (valueCase_ == ValueOneofCase.ExprUshortValue) _oneof_exprUshortValue_codec.WriteTagAndValue(ref output, (uint?)value_);
        if (valueCase_ == ValueOneofCase.ExprInt32Value) _oneof_exprInt32Value_codec.WriteTagAndValue(ref output, (int?)value_);
        if (valueCase_ == ValueOneofCase.ExprUint32Value) _oneof_exprUint32Value_codec.WriteTagAndValue(ref output, (uint?)value_);
        if (valueCase_ == ValueOneofCase.ExprInt64Value) _oneof_exprInt64Value_codec.WriteTagAndValue(ref output, (long?)value_);
        if (valueCase_ == ValueOneofCase.ExprUint64Value) _oneof_exprUint64Value_codec.WriteTagAndValue(ref output, (ulong?)value_);
        if (valueCase_ == ValueOneofCase.ExprFloatValue) _oneof_exprFloatValue_codec.WriteTagAndValue(ref output, (float?)value_);
        if (valueCase_ == ValueOneofCase.ExprDoubleValue) _oneof_exprDoubleValue_codec.WriteTagAndValue(ref output, (double?)value_);
        if (valueCase_ == ValueOneofCase.ExprDecimalValue) _oneof_exprDecimalValue_codec.WriteTagAndValue(ref output, (string)value_);
        if (valueCase_ == ValueOneofCase.ExprCharValue) _oneof_exprCharValue_codec.WriteTagAndValue(ref output, (string)value_);
        if (valueCase_ == ValueOneofCase.ExprStringValue) _oneof_exprStringValue_codec.WriteTagAndValue(ref output, (string)value_);
        if (valueCase_ == ValueOneofCase.ExprDatetimeValue) _oneof_exprDatetimeValue_codec.WriteTagAndValue(ref output, (string)value_);
        if (valueCase_ == ValueOneofCase.ExprDatetimeoffsetValue) _oneof_exprDatetimeoffsetValue_codec.WriteTagAndValue(ref output, (string)value_);
        if (valueCase_ == ValueOneofCase.ExprTimespanValue) _oneof_exprTimespanValue_codec.WriteTagAndValue(ref output, (string)value_);
        if (valueCase_ == ValueOneofCase.ExprGuidValue) _oneof_exprGuidValue_codec.WriteTagAndValue(ref output, (string)value_);
        // Field 612 as varint: 612 << 3 = 4896 = 38 * 128 + 32, so the bytes are 32 with the
        // continuation bit (160), then 38.
        if (HasExprBool)
        {
            output.WriteRawTag(160, 38);
            output.WriteBool(ExprBool);
        }
        if (HasExprByte)
        {
            output.WriteRawTag(168, 38);
            output.WriteInt32(ExprByte);
        }
        if (HasExprSbyte)
        {
            output.WriteRawTag(176, 38);
            output.WriteInt32(ExprSbyte);
        }
        if (HasExprShort)
        {
            output.WriteRawTag(184, 38);
            output.WriteInt32(ExprShort);
        }
        if (HasExprUshort)
        {
            output.WriteRawTag(192, 38);
            output.WriteUInt32(ExprUshort);
        }
        if (HasExprInt32)
        {
            output.WriteRawTag(200, 38);
            output.WriteInt32(ExprInt32);
        }
        if (HasExprUint32)
        {
            output.WriteRawTag(208, 38);
            output.WriteUInt32(ExprUint32);
        }
        if (HasExprInt64)
        {
            output.WriteRawTag(216, 38);
            output.WriteInt64(ExprInt64);
        }
        if (HasExprUint64)
        {
            output.WriteRawTag(224, 38);
            output.WriteUInt64(ExprUint64);
        }
        // Fixed 32-bit: 4973 = 38 * 128 + 109, and 109 with the continuation bit is 237; four raw
        // bytes of the float follow.
        if (HasExprFloat)
        {
            output.WriteRawTag(237, 38);
            output.WriteFloat(ExprFloat);
        }
        // Fixed 64-bit: 4977 = 38 * 128 + 113, giving tag bytes 241 and 38, then eight raw bytes.
        if (HasExprDouble)
        {
            output.WriteRawTag(241, 38);
            output.WriteDouble(ExprDouble);
        }
        // Decimal text goes out as a length-delimited string, tag 4986 = 623 << 3 | 2.
        if (HasExprDecimal)
        {
            output.WriteRawTag(250, 38);
            output.WriteString(ExprDecimal);
        }
        if (HasExprChar)
        {
            output.WriteRawTag(130, 39);
            output.WriteString(ExprChar);
        }
        if (HasExprString)
        {
            output.WriteRawTag(138, 39);
            output.WriteString(ExprString);
        }
        if (HasExprDatetime)
        {
            output.WriteRawTag(146, 39);
            output.WriteString(ExprDatetime);
        }
        if (HasExprDatetimeoffset)
        {
            output.WriteRawTag(154, 39);
            output.WriteString(ExprDatetimeoffset);
        }
        if (HasExprTimespan)
        {
            output.WriteRawTag(162, 39);
            output.WriteString(ExprTimespan);
        }
        if (HasExprGuid)
        {
            output.WriteRawTag(170, 39);
            output.WriteString(ExprGuid);
        }
        // Unrecognized fields go out last, after the known payload.
        if (_unknownFields != null) _unknownFields.WriteTo(ref output);
    }

    /// <summary>
    /// Must agree byte for byte with InternalWriteTo, because the result becomes the length prefix
    /// when this message is nested. A tag takes one byte for fields up to 15 and two bytes for
    /// fields 16 to 2047, hence the 1 and 2 added below.
    /// </summary>
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public int CalculateSize()
    {
        int size = 0;
        // For ExprParam = "ab": 2 tag bytes + 1 length byte + 2 text bytes = 5.
        if (HasExprParam) size += 2 + CodedOutputStream.ComputeStringSize(ExprParam);
        if (HasExprFormula) size += 2 + CodedOutputStream.ComputeStringSize(ExprFormula);
        if (HasExprPredicate) size += 2 + CodedOutputStream.ComputeStringSize(ExprPredicate);
        // One tag byte for field 4, plus the nested message's length prefix and body.
        if (valueCase_ == ValueOneofCase.ExprRule) size += 1 + CodedOutputStream.ComputeMessageSize(ExprRule);
        if (valueCase_ == ValueOneofCase.ExprRuleSet) size += 1 + CodedOutputStream.ComputeMessageSize(ExprRuleSet);
        if (valueCase_ == ValueOneofCase.ExprRl) size += 1 + CodedOutputStream.ComputeMessageSize(ExprRl);
        if (valueCase_ == ValueOneofCase.ExprCond) size += 1 + CodedOutputStream.ComputeMessageSize(ExprCond);
        if (valueCase_ == ValueOneofCase.ExprFuncCall) size += 1 + CodedOutputStream.ComputeMessageSize(ExprFuncCall);
        if (valueCase_ == ValueOneofCase.ExprMethodCall) size += 1 + CodedOutputStream.ComputeMessageSize(ExprMethodCall);
        if (valueCase_ == ValueOneofCase.ExprLambda) size += 1 + CodedOutputStream.ComputeMessageSize(ExprLambda);
        if (valueCase_ == ValueOneofCase.ExprInitObj) size += 1 + CodedOutputStream.ComputeMessageSize(ExprInitObj);
        if (valueCase_ == ValueOneofCase.ExprCustomRule) size += 1 + CodedOutputStream.ComputeMessageSize(ExprCustomRule);
        if (valueCase_ == ValueOneofCase.ExprCustomRuleAny) size += 1 + CodedOutputStream.ComputeMessageSize(ExprCustomRuleAny);
        // Two tag bytes from field 72 on, as in the 194, 4 example.
        if (valueCase_ == ValueOneofCase.ExprRules2) size += 2 + CodedOutputStream.ComputeMessageSize(ExprRules2);
        if (valueCase_ == ValueOneofCase.ExprRules3) size += 2 + CodedOutputStream.ComputeMessageSize(ExprRules3);
        if (valueCase_ == ValueOneofCase.ExprRules4) size += 2 + CodedOutputStream.ComputeMessageSize(ExprRules4);
        if (valueCase_ == ValueOneofCase.ExprRules5) size += 2 + CodedOutputStream.ComputeMessageSize(ExprRules5);
        if (valueCase_ == ValueOneofCase.ExprRules6) size += 2 + CodedOutputStream.ComputeMessageSize(ExprRules6);
        if (valueCase_ == ValueOneofCase.ExprRules7) size += 2 + CodedOutputStream.ComputeMessageSize(ExprRules7);
        // Wrapper codecs count their own tag, so nothing is added here for the tag.
        if (valueCase_ == ValueOneofCase.ExprBoolValue) size += _oneof_exprBoolValue_codec.CalculateSizeWithTag(ExprBoolValue);
        if (valueCase_ == ValueOneofCase.ExprByteValue) size += _oneof_exprByteValue_codec.CalculateSizeWithTag(ExprByteValue);
        if (valueCase_ == ValueOneofCase.ExprSbyteValue) size += _oneof_exprSbyteValue_codec.CalculateSizeWithTag(ExprSbyteValue);
        if (valueCase_ == ValueOneofCase.ExprShortValue) size += _oneof_exprShortValue_codec.CalculateSizeWithTag(ExprShortValue);
        if (valueCase_ == ValueOneofCase.ExprUshortValue) size += _oneof_exprUshortValue_codec.CalculateSizeWithTag(ExprUshortValue);
        if (valueCase_ == ValueOneofCase.ExprInt32Value) size += _oneof_exprInt32Value_codec.CalculateSizeWithTag(ExprInt32Value);
        if (valueCase_ == ValueOneofCase.ExprUint32Value) size += _oneof_exprUint32Value_codec.CalculateSizeWithTag(ExprUint32Value);
        if (valueCase_ == ValueOneofCase.ExprInt64Value) size += _oneof_exprInt64Value_codec.CalculateSizeWithTag(ExprInt64Value);
        if (valueCase_ == ValueOneofCase.ExprUint64Value) size += _oneof_exprUint64Value_codec.CalculateSizeWithTag(ExprUint64Value);
        if (valueCase_ == ValueOneofCase.ExprFloatValue) size += _oneof_exprFloatValue_codec.CalculateSizeWithTag(ExprFloatValue);
        if (valueCase_ == ValueOneofCase.ExprDoubleValue) size += _oneof_exprDoubleValue_codec.CalculateSizeWithTag(ExprDoubleValue);
        if (valueCase_ == ValueOneofCase.ExprDecimalValue) size += _oneof_exprDecimalValue_codec.CalculateSizeWithTag(ExprDecimalValue);
        if (valueCase_ == ValueOneofCase.ExprCharValue) size += _oneof_exprCharValue_codec.CalculateSizeWithTag(ExprCharValue);
        if (valueCase_ == ValueOneofCase.ExprStringValue) size += _oneof_exprStringValue_codec.CalculateSizeWithTag(ExprStringValue);
        if (valueCase_ == ValueOneofCase.ExprDatetimeValue) size += _oneof_exprDatetimeValue_codec.CalculateSizeWithTag(ExprDatetimeValue);
        if (valueCase_ == ValueOneofCase.ExprDatetimeoffsetValue) size += _oneof_exprDatetimeoffsetValue_codec.CalculateSizeWithTag(ExprDatetimeoffsetValue);
        if (valueCase_ == ValueOneofCase.ExprTimespanValue) size += _oneof_exprTimespanValue_codec.CalculateSizeWithTag(ExprTimespanValue);
        if (valueCase_ == ValueOneofCase.ExprGuidValue) size += _oneof_exprGuidValue_codec.CalculateSizeWithTag(ExprGuidValue);
        // A bool costs 2 tag bytes plus one value byte, whatever the value.
        if (HasExprBool) size += 2 + 1;
        // Int32 varints grow with the value, and negatives take ten bytes: ExprByte = -1 costs 2 +
        // 10 = 12.
        if (HasExprByte) size += 2 + CodedOutputStream.ComputeInt32Size(ExprByte);
        if (HasExprSbyte) size += 2 + CodedOutputStream.ComputeInt32Size(ExprSbyte);
        if (HasExprShort) size += 2 + CodedOutputStream.ComputeInt32Size(ExprShort);
        if (HasExprUshort) size += 2 + CodedOutputStream.ComputeUInt32Size(ExprUshort);
        if (HasExprInt32) size += 2 + CodedOutputStream.ComputeInt32Size(ExprInt32);
        if (HasExprUint32) size += 2 + CodedOutputStream.ComputeUInt32Size(ExprUint32);
        if (HasExprInt64) size += 2 + CodedOutputStream.ComputeInt64Size(ExprInt64);
        if (HasExprUint64) size += 2 + CodedOutputStream.ComputeUInt64Size(ExprUint64);
        // Float and double are fixed width: 2 + 4 and 2 + 8 bytes.
        if (HasExprFloat) size += 2 + 4;
        if (HasExprDouble) size += 2 + 8;
        if (HasExprDecimal) size += 2 + CodedOutputStream.ComputeStringSize(ExprDecimal);
        if (HasExprChar) size += 2 + CodedOutputStream.ComputeStringSize(ExprChar);
        if (HasExprString) size += 2 + CodedOutputStream.ComputeStringSize(ExprString);
        if (HasExprDatetime) size += 2 + CodedOutputStream.ComputeStringSize(ExprDatetime);
        if (HasExprDatetimeoffset) size += 2 + CodedOutputStream.ComputeStringSize(ExprDatetimeoffset);
        if (HasExprTimespan) size += 2 + CodedOutputStream.ComputeStringSize(ExprTimespan);
        if (HasExprGuid) size += 2 + CodedOutputStream.ComputeStringSize(ExprGuid);
        // Unknown fields add their own encoded size, matching the write at the end of
        // InternalWriteTo.
        if (_unknownFields != null) size += _unknownFields.CalculateSize();
        return size;
    }

    /// <summary>
    /// Applies other's active case with protobuf merge rules. Strings, scalars and wrappers
    /// overwrite. Message cases merge field by field into the current payload when this message
    /// holds the same case, and otherwise into a new empty payload that replaces the current case.
    /// If other is empty, only unknown fields are combined.
    /// </summary>
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void MergeFrom(CommonLinqExpression other)
    {
        // A null source is ignored, so merging null leaves this message unchanged.
        if (other == null) return;
        switch (other.ValueCase)
        {
            // Assigning through the setter switches this message to other's case, dropping
            // whatever case was active here.
            case ValueOneofCase.ExprParam:
                ExprParam = other.ExprParam;
                break;
            case ValueOneofCase.ExprFormula:
                ExprFormula = other.ExprFormula;
                break;
            case ValueOneofCase.ExprPredicate:
                ExprPredicate = other.ExprPredicate;
                break;
            case ValueOneofCase.ExprRule:
                // ExprRule reads null whenever another case is active, so a different current case
                // is replaced by the new empty payload before the merge.
                if (ExprRule == null) ExprRule = new CommonLinqExpressionRule();
                ExprRule.MergeFrom(other.ExprRule);
                break;
            case ValueOneofCase.ExprRuleSet:
                if (ExprRuleSet == null) ExprRuleSet = new CommonLinqExpressionRuleSet();
                ExprRuleSet.MergeFrom(other.ExprRuleSet);
                break;
            case ValueOneofCase.ExprRl:
                if (ExprRl == null) ExprRl = new CommonLinqLeftRightRules();
                ExprRl.MergeFrom(other.ExprRl);
                break;
            case ValueOneofCase.ExprCond:
                if (ExprCond == null) ExprCond = new CommonLinqConditionalExpression();
                ExprCond.MergeFrom(other.ExprCond);
                break;
            case ValueOneofCase.ExprFuncCall:
                if (ExprFuncCall == null) ExprFuncCall = new CommonLinqFunctionCallExpression();
                ExprFuncCall.MergeFrom(other.ExprFuncCall);
                break;
            case ValueOneofCase.ExprMethodCall:
                if (ExprMethodCall == null) ExprMethodCall = new CommonLinqMethodCallExpression();
                ExprMethodCall.MergeFrom(other.ExprMethodCall);
                break;
            case ValueOneofCase.ExprLambda:
                if (ExprLambda == null) ExprLambda = new CommonLinqLambdaExpression();
                ExprLambda.MergeFrom(other.ExprLambda);
                break;
            case ValueOneofCase.ExprInitObj:
                if (ExprInitObj == null) ExprInitObj = new CommonLinqInitObjectExpression();
                ExprInitObj.MergeFrom(other.ExprInitObj);
                break;
            case ValueOneofCase.ExprCustomRule:
                if (ExprCustomRule == null) ExprCustomRule = new CommonLinqExpressionCustomRuleV1();
                ExprCustomRule.MergeFrom(other.ExprCustomRule);
                break;
            case ValueOneofCase.ExprCustomRuleAny:
                if (ExprCustomRuleAny == null) ExprCustomRuleAny = new CommonLinqExpressionCustomRuleAny();
                ExprCustomRuleAny.MergeFrom(other.ExprCustomRuleAny);
                break;
            case ValueOneofCase.ExprRules2:
                if (ExprRules2 == null) ExprRules2 = new CommonLinqExpressionRules2();
                ExprRules2.MergeFrom(other.ExprRules2);
                break;
            case ValueOneofCase.ExprRules3:
                if (ExprRules3 == null) ExprRules3 = new CommonLinqExpressionRules3();
                ExprRules3.MergeFrom(other.ExprRules3);
                break;
            case ValueOneofCase.ExprRules4:
                if (ExprRules4 == null) ExprRules4 = new CommonLinqExpressionRules4();
                ExprRules4.MergeFrom(other.ExprRules4);
                break;
            case ValueOneofCase.ExprRules5:
                if (ExprRules5 == null) ExprRules5 = new CommonLinqExpressionRules5();
                ExprRules5.MergeFrom(other.ExprRules5);
                break;
            case ValueOneofCase.ExprRules6:
                if (ExprRules6 == null) ExprRules6 = new CommonLinqExpressionRules6();
                ExprRules6.MergeFrom(other.ExprRules6);
                break;
            case ValueOneofCase.ExprRules7:
                if (ExprRules7 == null) ExprRules7 = new CommonLinqExpressionRules7();
                ExprRules7.MergeFrom(other.ExprRules7);
                break;
            // Wrapper values overwrite; other's value is non-null because its case is active.
            case ValueOneofCase.ExprBoolValue:
                ExprBoolValue = other.ExprBoolValue;
                break;
            case ValueOneofCase.ExprByteValue:
                ExprByteValue = other.ExprByteValue;
                break;
            case ValueOneofCase.ExprSbyteValue:
                ExprSbyteValue = other.ExprSbyteValue;
                break;
            case ValueOneofCase.ExprShortValue:
                ExprShortValue = other.ExprShortValue;
                break;
            case ValueOneofCase.ExprUshortValue:
                ExprUshortValue = other.ExprUshortValue;
                break;
            case ValueOneofCase.ExprInt32Value:
                ExprInt32Value = other.ExprInt32Value;
                break;
            case ValueOneofCase.ExprUint32Value:
                ExprUint32Value = other.ExprUint32Value;
                break;
            case ValueOneofCase.ExprInt64Value:
                ExprInt64Value = other.ExprInt64Value;
                break;
            case ValueOneofCase.ExprUint64Value:
                ExprUint64Value = other.ExprUint64Value;
                break;
            case ValueOneofCase.ExprFloatValue:
                ExprFloatValue = other.ExprFloatValue;
                break;
            case ValueOneofCase.ExprDoubleValue:
                ExprDoubleValue = other.ExprDoubleValue;
                break;
            case ValueOneofCase.ExprDecimalValue:
                ExprDecimalValue = other.ExprDecimalValue;
                break;
            case ValueOneofCase.ExprCharValue:
                ExprCharValue = other.ExprCharValue;
                break;
            case ValueOneofCase.ExprStringValue:
                ExprStringValue = other.ExprStringValue;
                break;
            case ValueOneofCase.ExprDatetimeValue:
                ExprDatetimeValue = other.ExprDatetimeValue;
                break;
            case ValueOneofCase.ExprDatetimeoffsetValue:
                ExprDatetimeoffsetValue = other.ExprDatetimeoffsetValue;
                break;
            case ValueOneofCase.ExprTimespanValue:
                ExprTimespanValue = other.ExprTimespanValue;
                break;
            case ValueOneofCase.ExprGuidValue:
                ExprGuidValue = other.ExprGuidValue;
                break;
            // Scalars overwrite even with false or zero, so an explicitly set zero in other still
            // selects that case here.
            case ValueOneofCase.ExprBool:
                ExprBool = other.ExprBool;
                break;
            case ValueOneofCase.ExprByte:
                ExprByte = other.ExprByte;
                break;
            case ValueOneofCase.ExprSbyte:
                ExprSbyte = other.ExprSbyte;
                break;
            case ValueOneofCase.ExprShort:
                ExprShort = other.ExprShort;
                break;
            case ValueOneofCase.ExprUshort:
                ExprUshort = other.ExprUshort;
                break;
            case ValueOneofCase.ExprInt32:
                ExprInt32 = other.ExprInt32;
                break;
            case ValueOneofCase.ExprUint32:
                ExprUint32 = other.ExprUint32;
                break;
            case ValueOneofCase.ExprInt64:
                ExprInt64 = other.ExprInt64;
                break;
            case ValueOneofCase.ExprUint64:
                ExprUint64 = other.ExprUint64;
                break;
            case ValueOneofCase.ExprFloat:
                ExprFloat = other.ExprFloat;
                break;
            case ValueOneofCase.ExprDouble:
                ExprDouble = other.ExprDouble;
                break;
            case ValueOneofCase.ExprDecimal:
                ExprDecimal = other.ExprDecimal;
                break;
            case ValueOneofCase.ExprChar:
                ExprChar = other.ExprChar;
                break;
            case ValueOneofCase.ExprString:
                ExprString = other.ExprString;
                break;
            case ValueOneofCase.ExprDatetime:
                ExprDatetime = other.ExprDatetime;
                break;
            case ValueOneofCase.ExprDatetimeoffset:
                ExprDatetimeoffset = other.ExprDatetimeoffset;
                break;
            case ValueOneofCase.ExprTimespan:
                ExprTimespan = other.ExprTimespan;
                break;
            case ValueOneofCase.ExprGuid:
                ExprGuid = other.ExprGuid;
                break;
        }

        // Unknown fields from both sides are combined rather than replaced.
        _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Parses by merging into this instance, so calling it on a non-empty message follows the merge
    /// rules below instead of starting empty.
    /// </summary>
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    public void MergeFrom(CodedInputStream input)
    {
        input.ReadRawMessage(this);
    }

    /// <summary>
    /// Reads tags until the end of input (tag 0) or an end-group tag, and dispatches on the whole
    /// tag, field number and wire type together. A known field sent with another wire type falls to
    /// default and is kept as unknown. When several oneof fields appear, each assignment replaces
    /// the last, so the last one on the wire wins.
    /// </summary>
    [DebuggerNonUserCode, GeneratedCode("protoc", null)]
    void IBufferMessage.InternalMergeFrom(ref ParseContext input)
    {
        uint tag;
        while ((tag = input.ReadTag()) != 0)
        {
            // Wire type 4 ends a group, so parsing stops and control returns to the caller reading
            // the enclosing group.
            if ((tag & 7) == 4) return;
            switch (tag)
            {
                default:
                    // Any tag not listed is kept in _unknownFields, so a round trip through this
                    // class writes it back.
                    _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                    break;
                // Tag 26 is field 3, length-delimited. If that case is already active, its payload
                // is first merged into a fresh builder. Repeated occurrences of one sub-message
                // therefore accumulate instead of replacing each other.
                case 26:
                {
                    var subBuilder = new CommonLinqExpressionRuleSet();
                    if (valueCase_ == ValueOneofCase.ExprRuleSet) subBuilder.MergeFrom(ExprRuleSet);
                    input.ReadMessage(subBuilder);
                    ExprRuleSet = subBuilder;
                    break;
                }
                case 34:
                {
                    var subBuilder = new CommonLinqExpressionRule();
                    if (valueCase_ == ValueOneofCase.ExprRule) subBuilder.MergeFrom(ExprRule);
                    input.ReadMessage(subBuilder);
                    ExprRule = subBuilder;
                    break;
                }
                case 50:
                {
                    var subBuilder = new CommonLinqLeftRightRules();
                    if (valueCase_ == ValueOneofCase.ExprRl) subBuilder.MergeFrom(ExprRl);
                    input.ReadMessage(subBuilder);
                    ExprRl = subBuilder;
                    break;
                }
                case 58:
                {
                    var subBuilder = new CommonLinqConditionalExpression();
                    if (valueCase_ == ValueOneofCase.ExprCond) subBuilder.MergeFrom(ExprCond);
                    input.ReadMessage(subBuilder);
                    ExprCond = subBuilder;
                    break;
                }
                case 66:
                {
                    var subBuilder = new CommonLinqFunctionCallExpression();
                    if (valueCase_ == ValueOneofCase.ExprFuncCall) subBuilder.MergeFrom(ExprFuncCall);
                    input.ReadMessage(subBuilder);
                    ExprFuncCall = subBuilder;
                    break;
                }
                case 74:
                {
                    var subBuilder = new CommonLinqMethodCallExpression();
                    if (valueCase_ == ValueOneofCase.ExprMethodCall) subBuilder.MergeFrom(ExprMethodCall);
                    input.ReadMessage(subBuilder);
                    ExprMethodCall = subBuilder;
                    break;
                }
                case 82:
                {
                    var subBuilder = new CommonLinqLambdaExpression();
                    if (valueCase_ == ValueOneofCase.ExprLambda) subBuilder.MergeFrom(ExprLambda);
                    input.ReadMessage(subBuilder);
                    ExprLambda = subBuilder;
                    break;
                }
                case 90:
                {
                    var subBuilder = new CommonLinqInitObjectExpression();
                    if (valueCase_ == ValueOneofCase.ExprInitObj) subBuilder.MergeFrom(ExprInitObj);
                    input.ReadMessage(subBuilder);
                    ExprInitObj = subBuilder;
                    break;
                }
                case 98:
                {
                    var subBuilder = new CommonLinqExpressionCustomRuleV1();
                    if (valueCase_ == ValueOneofCase.ExprCustomRule) subBuilder.MergeFrom(ExprCustomRule);
                    input.ReadMessage(subBuilder);
                    ExprCustomRule = subBuilder;
                    break;
                }
                case 106:
                {
                    var subBuilder = new CommonLinqExpressionCustomRuleAny();
                    if (valueCase_ == ValueOneofCase.ExprCustomRuleAny) subBuilder.MergeFrom(ExprCustomRuleAny);
                    input.ReadMessage(subBuilder);
                    ExprCustomRuleAny = subBuilder;
                    break;
                }
                // Tag 242 is field 30 with wire type 2; reading it replaces any current case with
                // the parameter string.
                case 242:
                    ExprParam = input.ReadString();
                    break;
                case 250:
                    ExprFormula = input.ReadString();
                    break;
                case 258:
                    ExprPredicate = input.ReadString();
                    break;
                // Tag 578 is field 72 << 3 | 2 and follows the same merge-if-active pattern as the
                // one-byte message tags.
                case 578:
                {
                    var subBuilder = new CommonLinqExpressionRules2();
                    if (valueCase_ == ValueOneofCase.ExprRules2) subBuilder.MergeFrom(ExprRules2);
                    input.ReadMessage(subBuilder);
                    ExprRules2 = subBuilder;
                    break;
                }
                case 586:
                {
                    var subBuilder = new CommonLinqExpressionRules3();
                    if (valueCase_ == ValueOneofCase.ExprRules3) subBuilder.MergeFrom(ExprRules3);
                    input.ReadMessage(subBuilder);
                    ExprRules3 = subBuilder;
                    break;
                }
                case 594:
                {
                    var subBuilder = new CommonLinqExpressionRules4();
                    if (valueCase_ == ValueOneofCase.ExprRules4) subBuilder.MergeFrom(ExprRules4);
                    input.ReadMessage(subBuilder);
                    ExprRules4 = subBuilder;
                    break;
                }
                case 602:
                {
                    var subBuilder = new CommonLinqExpressionRules5();
                    if (valueCase_ == ValueOneofCase.ExprRules5) subBuilder.MergeFrom(ExprRules5);
                    input.ReadMessage(subBuilder);
                    ExprRules5 = subBuilder;
                    break;
                }
                case 610:
                {
                    var subBuilder = new CommonLinqExpressionRules6();
                    if (valueCase_ == ValueOneofCase.ExprRules6) subBuilder.MergeFrom(ExprRules6);
                    input.ReadMessage(subBuilder);
                    ExprRules6 = subBuilder;
                    break;
                }
                case 618:
                {
                    var subBuilder = new CommonLinqExpressionRules7();
                    if (valueCase_ == ValueOneofCase.ExprRules7) subBuilder.MergeFrom(ExprRules7);
                    input.ReadMessage(subBuilder);
                    ExprRules7 = subBuilder;
                    break;
                }
                // Tag 4098 is 512 << 3 | 2; the codec reads the nested wrapper and returns its
                // value.
                case 4098:
                    ExprBoolValue = _oneof_exprBoolValue_codec.Read(ref input);
                    break;
                case 4106:
                    ExprByteValue = _oneof_exprByteValue_codec.Read(ref input);
                    break;
                case 4114:
                    ExprSbyteValue = _oneof_exprSbyteValue_codec.Read(ref input);
                    break;
                case 4122:
                    ExprShortValue = _oneof_exprShortValue_codec.Read(ref input);
                    break;
                case 4130:
                    ExprUshortValue = _oneof_exprUshortValue_codec.Read(ref input);
                    break;
                case 4138:
                    ExprInt32Value = _oneof_exprInt32Value_codec.Read(ref input);
                    break;
                case 4146:
                    ExprUint32Value = _oneof_exprUint32Value_codec.Read(ref input);
                    break;
                case 4154:
                    ExprInt64Value = _oneof_exprInt64Value_codec.Read(ref input);
                    break;
                case 4162:
                    ExprUint64Value = _oneof_exprUint64Value_codec.Read(ref input);
                    break;
                case 4170:
                    ExprFloatValue = _oneof_exprFloatValue_codec.Read(ref input);
                    break;
                case 4178:
                    ExprDoubleValue = _oneof_exprDoubleValue_codec.Read(ref input);
                    break;
                case 4186:
                    ExprDecimalValue = _oneof_exprDecimalValue_codec.Read(ref input);
                    break;
                case 4194:
                    ExprCharValue = _oneof_exprCharValue_codec.Read(ref input);
                    break;
                case 4202:
                    ExprStringValue = _oneof_exprStringValue_codec.Read(ref input);
                    break;
                case 4210:
                    ExprDatetimeValue = _oneof_exprDatetimeValue_codec.Read(ref input);
                    break;
                case 4218:
                    ExprDatetimeoffsetValue = _oneof_exprDatetimeoffsetValue_codec.Read(ref input);
                    break;
                case 4226:
                    ExprTimespanValue = _oneof_exprTimespanValue_codec.Read(ref input);
                    break;
                case 4234:
                    ExprGuidValue = _oneof_exprGuidValue_codec.Read(ref input);
                    break;
                // Varint scalars: 4896 is 612 << 3 | 0.
                case 4896:
                    ExprBool = input.ReadBool();
                    break;
                case 4904:
                    ExprByte = input.ReadInt32();
                    break;
                case 4912:
                    ExprSbyte = input.ReadInt32();
                    break;
                case 4920:
                    ExprShort = input.ReadInt32();
                    break;
                case 4928:
                    ExprUshort = input.ReadUInt32();
                    break;
                case 4936:
                    ExprInt32 = input.ReadInt32();
                    break;
                case 4944:
                    ExprUint32 = input.ReadUInt32();
                    break;
                case 4952:
                    ExprInt64 = input.ReadInt64();
                    break;
                case 4960:
                    ExprUint64 = input.ReadUInt64();
                    break;
                // 4973 is 621 << 3 | 5 (fixed32) and 4977 below is 622 << 3 | 1 (fixed64).
                case 4973:
                    ExprFloat = input.ReadFloat();
                    break;
                case 4977:
                    ExprDouble = input.ReadDouble();
                    break;
                // String-typed scalar cases from field 623 use wire type 2: 4986 is 623 << 3 | 2.
                case 4986:
                    ExprDecimal = input.ReadString();
                    break;
                case 4994:
                    ExprChar = input.ReadString();
                    break;
                case 5002:
                    ExprString = input.ReadString();
                    break;
                case 5010:
                    ExprDatetime = input.ReadString();
                    break;
                case 5018:
                    ExprDatetimeoffset = input.ReadString();
                    break;
                case 5026:
                    ExprTimespan = input.ReadString();
                    break;
                case 5034:
                    ExprGuid = input.ReadString();
                    break;
            }
        }
    }
}
