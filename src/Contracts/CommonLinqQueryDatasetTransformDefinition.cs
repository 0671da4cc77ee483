/*
 * Holds one pipeline step as a protobuf message whose payload is exactly one of ten cases. All ten
 * cases share a single slot: value_ holds the payload and valueCase_ marks which property it
 * belongs to. Setting any case property replaces whatever was held, and each getter returns null
 * unless its case is active, so Equals, MergeFrom and the copy constructor can read all ten
 * properties the same way. Encoding goes through WriteTo and CalculateSize, and decoding goes
 * through Parser and InternalMergeFrom; both handle only the active case plus any unrecognized
 * fields kept for round-tripping. BuildExpressionAsync passes the message to handlers resolved
 * from dependency injection and returns the first non-null result, or throws.
 */
using System.Linq;
using BuildingBlocks.CommonLinq.Abstractions;
using Microsoft.Extensions.DependencyInjection;
using pb = global::Google.Protobuf;
using pbr = global::Google.Protobuf.Reflection;

namespace BuildingBlocks.CommonLinq.Contracts
{
    /// <summary>
    /// The debugger shows the JSON diagnostic text from ToString, and nq drops the surrounding
    /// quotes.
    /// </summary>
    [global::System.Diagnostics.DebuggerDisplay("{ToString(),nq}")]
    public sealed class CommonLinqQueryDatasetTransformDefinition : pb::IMessage<CommonLinqQueryDatasetTransformDefinition>
        , pb::IBufferMessage
    {
        /// <summary>
        /// Holds input fields whose tags match no known case. They are written back by
        /// InternalWriteTo, counted by CalculateSize, compared by Equals and combined by both
        /// merges. It stays null until such a field is read or cloned in.
        /// </summary>
        private pb::UnknownFieldSet _unknownFields;

        /// <summary>Field number for the "expr" field.</summary>
        public const int ExprFieldNumber = 1;

        /// <summary>Field number for the "sort" field.</summary>
        public const int SortFieldNumber = 2;

        /// <summary>Field number for the "project" field.</summary>
        public const int ProjectFieldNumber = 3;

        /// <summary>Field number for the "group" field.</summary>
        public const int GroupFieldNumber = 4;

        /// <summary>Field number for the "join" field.</summary>
        public const int JoinFieldNumber = 5;

        /// <summary>Field number for the "page" field.</summary>
        public const int PageFieldNumber = 6;

        /// <summary>Field number for the "distinct" field.</summary>
        public const int DistinctFieldNumber = 7;

        /// <summary>Field number for the "union" field.</summary>
        public const int UnionFieldNumber = 8;

        /// <summary>Field number for the "unwind" field.</summary>
        public const int UnwindFieldNumber = 9;

        /// <summary>Field number for the "filter" field.</summary>
        public const int FilterFieldNumber = 10;

        /// <summary>
        /// Shared by every caller through Parser; its factory supplies an empty instance for each
        /// parse to decode into.
        /// </summary>
        private static readonly pb::MessageParser<CommonLinqQueryDatasetTransformDefinition> _parser = new pb::MessageParser<CommonLinqQueryDatasetTransformDefinition>(() => new CommonLinqQueryDatasetTransformDefinition());
        /// <summary>
        /// Each nonzero member equals the field number of its case, so decoding field 6 leaves the
        /// case at Page (6).
        /// </summary>
        public enum ValueOneofCase
        {
            /// <summary>
            /// A new instance, or one cleared or given a null payload, reports None;
            /// BuildExpressionAsync still offers such a message to the handlers.
            /// </summary>
            None = 0,
            /// <summary>
            /// Expr and Filter (10) carry the same payload type, CommonLinqExpression, so only the
            /// case tells a handler which one it received.
            /// </summary>
            Expr = 1,
            Sort = 2,
            Project = 3,
            Group = 4,
            Join = 5,
            Page = 6,
            Distinct = 7,
            Union = 8,
            Unwind = 9,
            Filter = 10,
        }
        /// <summary>
        /// Typed as object so one slot can serve all ten cases; its content is only meaningful
        /// together with valueCase_.
        /// </summary>
        private object value_;
        /// <summary>
        /// Each getter casts value_ only when this marker matches its own case, so a mismatch
        /// yields null instead of an invalid cast.
        /// </summary>
        private ValueOneofCase valueCase_;

        /// <summary>
        /// Turns this step into query logic by offering it, along with currentExpression and the
        /// options, to every ICommonLinqQueryDatasetTransformHandler registered in
        /// context.Services.
        /// </summary>
        public async global::System.Threading.Tasks.Task<CommonLinqQueryDatasetResult> BuildExpressionAsync(
            CommonLinqQueryDatasetOptions commonLinqQueryDatasetOptions,
            ICommonLinqExpressionBuilderContext context,
            CommonLinqQueryDatasetResult currentExpression,
            global::System.Threading.CancellationToken cancellationToken)
        {
            // Where is deferred, so CanHandle runs handler by handler during the foreach, and
            // handlers after the first success are never asked. Handlers arrive in the order the
            // container returns them, so when two accept the same case, the one registered first
            // gets the first try.
            var handlers = context.Services.GetServices<ICommonLinqQueryDatasetTransformHandler>()
                .Where(h => h.CanHandle(this));

            foreach (var handler in handlers)
            {
                // ConfigureAwait(false) lets the continuation run without the caller's
                // synchronization context. The cancellation token is passed through unchanged.
                var result = await handler.BuildExpressionAsync(this, commonLinqQueryDatasetOptions, context, currentExpression, cancellationToken).ConfigureAwait(false);

                // A null result means the handler declined even though CanHandle accepted, so the
                // loop moves on. For example, if A and B both accept Sort and A returns null, B's
                // result is returned.
                if (result != null)
                {
                    return result;
                }
            }

            // Reached when no handler is registered, none accepts, or every accepting handler
            // returns null. The message names the active case, such as "Transform 'Union' is not
            // supported", or "None" for an empty step.
            throw new global::System.NotSupportedException($"Transform '{ValueCase}' is not supported: no {nameof(ICommonLinqQueryDatasetTransformHandler)} handled it. Register the built-in handlers via AddCommonLinqExpression() or provide your own.");
        }

        /// <summary>
        /// The entry point for decoding bytes into new instances of this message.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static pb::MessageParser<CommonLinqQueryDatasetTransformDefinition> Parser { get { return _parser; } }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public static pbr::MessageDescriptor Descriptor {
            // The descriptor is picked by position from the file-level descriptor's message list.
            // The index must match this message's place in that list, or reflection and JSON
            // formatting would describe a different type.
            get { return global::BuildingBlocks.CommonLinq.Contracts.CommonLinqDtoReflection.Descriptor.MessageTypes[20]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
            // Returns the same static descriptor, so code holding only an IMessage can reach it.
            get { return Descriptor; }
        }

        /// <summary>
        /// Starts with ValueCase None, no payload and no unknown fields.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public CommonLinqQueryDatasetTransformDefinition() {
        }

        /// <summary>
        /// Makes a deep copy of other.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public CommonLinqQueryDatasetTransformDefinition(CommonLinqQueryDatasetTransformDefinition other) : this() {
            // Only the active case is copied. Its payload is cloned, so later edits to the copy's
            // nested message do not reach other. Assigning through the property also sets
            // valueCase_.
            switch (other.ValueCase) {
                case ValueOneofCase.Expr:
                    Expr = other.Expr.Clone();
                    break;
                case ValueOneofCase.Sort:
                    Sort = other.Sort.Clone();
                    break;
                case ValueOneofCase.Project:
                    Project = other.Project.Clone();
                    break;
                case ValueOneofCase.Group:
                    Group = other.Group.Clone();
                    break;
                case ValueOneofCase.Join:
                    Join = other.Join.Clone();
                    break;
                case ValueOneofCase.Page:
                    Page = other.Page.Clone();
                    break;
                case ValueOneofCase.Distinct:
                    Distinct = other.Distinct.Clone();
                    break;
                case ValueOneofCase.Union:
                    Union = other.Union.Clone();
                    break;
                case ValueOneofCase.Unwind:
                    Unwind = other.Unwind.Clone();
                    break;
                case ValueOneofCase.Filter:
                    Filter = other.Filter.Clone();
                    break;
            }

            // Unknown fields are cloned as well, so the copy re-encodes to the same bytes as
            // other.
            _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public CommonLinqQueryDatasetTransformDefinition Clone() {
            // Delegates to the copy constructor, giving the same deep copy.
            return new CommonLinqQueryDatasetTransformDefinition(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public global::BuildingBlocks.CommonLinq.Contracts.CommonLinqExpression Expr {
            // Returns null unless Expr is the active case, even when value_ holds a
            // CommonLinqExpression that belongs to Filter.
            get { return valueCase_ == ValueOneofCase.Expr ? (global::BuildingBlocks.CommonLinq.Contracts.CommonLinqExpression) value_ : null; }
            set {
                // Assigning here drops whatever case was held before; for example, setting Expr on
                // a message holding Sort discards the Sort payload.
                value_ = value;
                // Assigning null clears the message to None rather than leaving Expr active with
                // no payload; every case setter below follows this same rule.
                valueCase_ = value == null ? ValueOneofCase.None : ValueOneofCase.Expr;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public global::BuildingBlocks.CommonLinq.Contracts.CommonLinqQueryDatasetTransformDefinitionSort Sort {
            // Sort and the cases after it use the same pattern as Expr, each keyed to its own
            // case.
            get { return valueCase_ == ValueOneofCase.Sort ? (global::BuildingBlocks.CommonLinq.Contracts.CommonLinqQueryDatasetTransformDefinitionSort) value_ : null; }
            set {
                value_ = value;
                valueCase_ = value == null ? ValueOneofCase.None : ValueOneofCase.Sort;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public global::BuildingBlocks.CommonLinq.Contracts.CommonLinqInitObjectExpression Project {
            get { return valueCase_ == ValueOneofCase.Project ? (global::BuildingBlocks.CommonLinq.Contracts.CommonLinqInitObjectExpression) value_ : null; }
            set {
                value_ = value;
                valueCase_ = value == null ? ValueOneofCase.None : ValueOneofCase.Project;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public global::BuildingBlocks.CommonLinq.Contracts.CommonLinqQueryDatasetTransformDefinitionGroup Group {
            get { return valueCase_ == ValueOneofCase.Group ? (global::BuildingBlocks.CommonLinq.Contracts.CommonLinqQueryDatasetTransformDefinitionGroup) value_ : null; }
            set {
                value_ = value;
                valueCase_ = value == null ? ValueOneofCase.None : ValueOneofCase.Group;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public global::BuildingBlocks.CommonLinq.Contracts.CommonLinqQueryDatasetTransformDefinitionJoin Join {
            get { return valueCase_ == ValueOneofCase.Join ? (global::BuildingBlocks.CommonLinq.Contracts.CommonLinqQueryDatasetTransformDefinitionJoin) value_ : null; }
            set {
                value_ = value;
                valueCase_ = value == null ? ValueOneofCase.None : ValueOneofCase.Join;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public global::BuildingBlocks.CommonLinq.Contracts.CommonLinqQueryDatasetTransformDefinitionPage Page {
            get { return valueCase_ == ValueOneofCase.Page ? (global::BuildingBlocks.CommonLinq.Contracts.CommonLinqQueryDatasetTransformDefinitionPage) value_ : null; }
            set {
                value_ = value;
                valueCase_ = value == null ? ValueOneofCase.None : ValueOneofCase.Page;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public global::BuildingBlocks.CommonLinq.Contracts.CommonLinqQueryDatasetTransformDefinitionDistinct Distinct {
            get { return valueCase_ == ValueOneofCase.Distinct ? (global::BuildingBlocks.CommonLinq.Contracts.CommonLinqQueryDatasetTransformDefinitionDistinct) value_ : null; }
            set {
                value_ = value;
                valueCase_ = value == null ? ValueOneofCase.None : ValueOneofCase.Distinct;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public global::BuildingBlocks.CommonLinq.Contracts.CommonLinqQueryDatasetTransformDefinitionUnion Union {
            get { return valueCase_ == ValueOneofCase.Union ? (global::BuildingBlocks.CommonLinq.Contracts.CommonLinqQueryDatasetTransformDefinitionUnion) value_ : null; }
            set {
                value_ = value;
                valueCase_ = value == null ? ValueOneofCase.None : ValueOneofCase.Union;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public global::BuildingBlocks.CommonLinq.Contracts.CommonLinqFieldNameOrExpression Unwind {
            get { return valueCase_ == ValueOneofCase.Unwind ? (global::BuildingBlocks.CommonLinq.Contracts.CommonLinqFieldNameOrExpression) value_ : null; }
            set {
                value_ = value;
                valueCase_ = value == null ? ValueOneofCase.None : ValueOneofCase.Unwind;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public global::BuildingBlocks.CommonLinq.Contracts.CommonLinqExpression Filter {
            // Shares its payload type with Expr but keys on its own case, so a message holding
            // Filter returns null from Expr, and the reverse is also true.
            get { return valueCase_ == ValueOneofCase.Filter ? (global::BuildingBlocks.CommonLinq.Contracts.CommonLinqExpression) value_ : null; }
            set {
                value_ = value;
                valueCase_ = value == null ? ValueOneofCase.None : ValueOneofCase.Filter;
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public ValueOneofCase ValueCase {
            // Reports which property holds the payload; BuildExpressionAsync puts this value in
            // its error text.
            get { return valueCase_; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void ClearValue() {
            // Has the same effect as setting the active property to null; _unknownFields is left
            // as it is.
            valueCase_ = ValueOneofCase.None;
            value_ = null;
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override bool Equals(object other) {
            // A null argument or one of another type becomes null through as, and the typed
            // overload then returns false.
            return Equals(other as CommonLinqQueryDatasetTransformDefinition);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public bool Equals(CommonLinqQueryDatasetTransformDefinition other) {
            if (ReferenceEquals(other, null)) {
                return false;
            }
            if (ReferenceEquals(other, this)) {
                return true;
            }
            // Outside the active case every getter returns null, so for two messages holding Page,
            // nine comparisons are null against null and only Page's own Equals can decide.
            if (!object.Equals(Expr, other.Expr)) return false;
            if (!object.Equals(Sort, other.Sort)) return false;
            if (!object.Equals(Project, other.Project)) return false;
            if (!object.Equals(Group, other.Group)) return false;
            if (!object.Equals(Join, other.Join)) return false;
            if (!object.Equals(Page, other.Page)) return false;
            if (!object.Equals(Distinct, other.Distinct)) return false;
            if (!object.Equals(Union, other.Union)) return false;
            if (!object.Equals(Unwind, other.Unwind)) return false;
            if (!object.Equals(Filter, other.Filter)) return false;
            if (ValueCase != other.ValueCase) return false;
            // Unknown fields count too: same case and payload but different unrecognized data
            // makes two messages unequal.
            return Equals(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override int GetHashCode() {
            // Starts at 1, XORs in the active payload's hash and then the case number. An empty
            // message with no unknown fields gives 1 ^ 0 = 1. Equal messages share payload, case
            // and unknown fields, so they hash alike.
            int hash = 1;
            if (valueCase_ == ValueOneofCase.Expr) hash ^= Expr.GetHashCode();
            if (valueCase_ == ValueOneofCase.Sort) hash ^= Sort.GetHashCode();
            if (valueCase_ == ValueOneofCase.Project) hash ^= Project.GetHashCode();
            if (valueCase_ == ValueOneofCase.Group) hash ^= Group.GetHashCode();
            if (valueCase_ == ValueOneofCase.Join) hash ^= Join.GetHashCode();
            if (valueCase_ == ValueOneofCase.Page) hash ^= Page.GetHashCode();
            if (valueCase_ == ValueOneofCase.Distinct) hash ^= Distinct.GetHashCode();
            if (valueCase_ == ValueOneofCase.Union) hash ^= Union.GetHashCode();
            if (valueCase_ == ValueOneofCase.Unwind) hash ^= Unwind.GetHashCode();
            if (valueCase_ == ValueOneofCase.Filter) hash ^= Filter.GetHashCode();
            hash ^= (int) valueCase_;
            if (_unknownFields != null) {
                hash ^= _unknownFields.GetHashCode();
            }
            return hash;
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public override string ToString() {
            // Renders the message as JSON for diagnostics; only the active case and its payload
            // appear.
            return pb::JsonFormatter.ToDiagnosticString(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void WriteTo(pb::CodedOutputStream output) {
            // WriteRawMessage drives InternalWriteTo below.
            output.WriteRawMessage(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
            // Each tag byte is (field number << 3) | 2, the length-delimited wire type: Expr is
            // field 1 → 10, and Filter is field 10 → 82. Only one block runs because only one case
            // is active. WriteMessage emits the nested length and then its bytes.
            if (valueCase_ == ValueOneofCase.Expr) {
                output.WriteRawTag(10);
                output.WriteMessage(Expr);
            }
            if (valueCase_ == ValueOneofCase.Sort) {
                output.WriteRawTag(18);
                output.WriteMessage(Sort);
            }
            if (valueCase_ == ValueOneofCase.Project) {
                output.WriteRawTag(26);
                output.WriteMessage(Project);
            }
            if (valueCase_ == ValueOneofCase.Group) {
                output.WriteRawTag(34);
                output.WriteMessage(Group);
            }
            if (valueCase_ == ValueOneofCase.Join) {
                output.WriteRawTag(42);
                output.WriteMessage(Join);
            }
            if (valueCase_ == ValueOneofCase.Page) {
                output.WriteRawTag(50);
                output.WriteMessage(Page);
            }
            if (valueCase_ == ValueOneofCase.Distinct) {
                output.WriteRawTag(58);
                output.WriteMessage(Distinct);
            }
            if (valueCase_ == ValueOneofCase.Union) {
                output.WriteRawTag(66);
                output.WriteMessage(Union);
            }
            if (valueCase_ == ValueOneofCase.Unwind) {
                output.WriteRawTag(74);
                output.WriteMessage(Unwind);
            }
            if (valueCase_ == ValueOneofCase.Filter) {
                output.WriteRawTag(82);
                output.WriteMessage(Filter);
            }
            // Unknown fields go after the known case, so data this type cannot read survives a
            // decode and re-encode.
            if (_unknownFields != null) {
                _unknownFields.WriteTo(ref output);
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public int CalculateSize() {
            // Mirrors InternalWriteTo. The 1 counts the single tag byte, since every tag from 10
            // to 82 fits in one varint byte. ComputeMessageSize adds the length prefix and the
            // nested size. An empty message with no unknown fields is 0 bytes.
            int size = 0;
            if (valueCase_ == ValueOneofCase.Expr) {
                size += 1 + pb::CodedOutputStream.ComputeMessageSize(Expr);
            }
            if (valueCase_ == ValueOneofCase.Sort) {
                size += 1 + pb::CodedOutputStream.ComputeMessageSize(Sort);
            }
            if (valueCase_ == ValueOneofCase.Project) {
                size += 1 + pb::CodedOutputStream.ComputeMessageSize(Project);
            }
            if (valueCase_ == ValueOneofCase.Group) {
                size += 1 + pb::CodedOutputStream.ComputeMessageSize(Group);
            }
            if (valueCase_ == ValueOneofCase.Join) {
                size += 1 + pb::CodedOutputStream.ComputeMessageSize(Join);
            }
            if (valueCase_ == ValueOneofCase.Page) {
                size += 1 + pb::CodedOutputStream.ComputeMessageSize(Page);
            }
            if (valueCase_ == ValueOneofCase.Distinct) {
                size += 1 + pb::CodedOutputStream.ComputeMessageSize(Distinct);
            }
            if (valueCase_ == ValueOneofCase.Union) {
                size += 1 + pb::CodedOutputStream.ComputeMessageSize(Union);
            }
            if (valueCase_ == ValueOneofCase.Unwind) {
                size += 1 + pb::CodedOutputStream.ComputeMessageSize(Unwind);
            }
            if (valueCase_ == ValueOneofCase.Filter) {
                size += 1 + pb::CodedOutputStream.ComputeMessageSize(Filter);
            }
            if (_unknownFields != null) {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(CommonLinqQueryDatasetTransformDefinition other) {
            // A null source changes nothing.
            if (other == null) {
                return;
            }
            // Merges by the source's case. If this message already holds the same case, the nested
            // payloads merge field by field. If it holds a different case, the getter returns
            // null, so a new empty payload is created and assigned, switching the case and
            // discarding the old payload. For example, this holds Sort and other holds Page: the
            // result holds a merge of other's Page into an empty one. If other is None, only
            // unknown fields are merged.
            switch (other.ValueCase) {
                case ValueOneofCase.Expr:
                    if (Expr == null) {
                        Expr = new global::BuildingBlocks.CommonLinq.Contracts.CommonLinqExpression();
                    }
                    Expr.MergeFrom(other.Expr);
                    break;
                case ValueOneofCase.Sort:
                    if (Sort == null) {
                        Sort = new global::BuildingBlocks.CommonLinq.Contracts.CommonLinqQueryDatasetTransformDefinitionSort();
                    }
                    Sort.MergeFrom(other.Sort);
                    break;
                case ValueOneofCase.Project:
                    if (Project == null) {
                        Project = new global::BuildingBlocks.CommonLinq.Contracts.CommonLinqInitObjectExpression();
                    }
                    Project.MergeFrom(other.Project);
                    break;
                case ValueOneofCase.Group:
                    if (Group == null) {
                        Group = new global::BuildingBlocks.CommonLinq.Contracts.CommonLinqQueryDatasetTransformDefinitionGroup();
                    }
                    Group.MergeFrom(other.Group);
                    break;
                case ValueOneofCase.Join:
                    if (Join == null) {
                        Join = new global::BuildingBlocks.CommonLinq.Contracts.CommonLinqQueryDatasetTransformDefinitionJoin();
                    }
                    Join.MergeFrom(other.Join);
                    break;
                case ValueOneofCase.Page:
                    if (Page == null) {
                        Page = new global::BuildingBlocks.CommonLinq.Contracts.CommonLinqQueryDatasetTransformDefinitionPage();
                    }
                    Page.MergeFrom(other.Page);
                    break;
                case ValueOneofCase.Distinct:
                    if (Distinct == null) {
                        Distinct = new global::BuildingBlocks.CommonLinq.Contracts.CommonLinqQueryDatasetTransformDefinitionDistinct();
                    }
                    Distinct.MergeFrom(other.Distinct);
                    break;
                case ValueOneofCase.Union:
                    if (Union == null) {
                        Union = new global::BuildingBlocks.CommonLinq.Contracts.CommonLinqQueryDatasetTransformDefinitionUnion();
                    }
                    Union.MergeFrom(other.Union);
                    break;
                case ValueOneofCase.Unwind:
                    if (Unwind == null) {
                        Unwind = new global::BuildingBlocks.CommonLinq.Contracts.CommonLinqFieldNameOrExpression();
                    }
                    Unwind.MergeFrom(other.Unwind);
                    break;
                case ValueOneofCase.Filter:
                    if (Filter == null) {
                        Filter = new global::BuildingBlocks.CommonLinq.Contracts.CommonLinqExpression();
                    }
                    Filter.MergeFrom(other.Filter);
                    break;
            }

            // Combines unknown fields from both messages.
            _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        public void MergeFrom(pb::CodedInputStream input) {
            // ReadRawMessage drives InternalMergeFrom. Input merges into the current state rather
            // than replacing it, so an existing case can be extended or switched.
            input.ReadRawMessage(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
        void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
            uint tag;
            // ReadTag returns 0 at the end of the input, or at the end of the length limit set for
            // this nested message, which ends the loop.
            while ((tag = input.ReadTag()) != 0) {
                // The low three bits of a tag are the wire type. Type 4 ends a group enclosing
                // this message, so parsing returns to that caller.
                if ((tag & 7) == 4) {
                    // Abort on any end group tag.
                    return;
                }
                switch(tag) {
                    default:
                        // Keeps unrecognized tags in _unknownFields, including a known field
                        // number sent with an unexpected wire type, such as tag 8 for field 1.
                        _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                    // Tag 10 is field 1, Expr. A fresh sub-builder first takes the existing Expr
                    // if that case is active, so repeated occurrences of the field merge together.
                    // The sub-builder then reads the nested bytes and is assigned, which sets the
                    // case and replaces any other active case.
                    case 10: {
                        global::BuildingBlocks.CommonLinq.Contracts.CommonLinqExpression subBuilder = new global::BuildingBlocks.CommonLinq.Contracts.CommonLinqExpression();
                        if (valueCase_ == ValueOneofCase.Expr) {
                            subBuilder.MergeFrom(Expr);
                        }
                        input.ReadMessage(subBuilder);
                        Expr = subBuilder;
                        break;
                    }
                    // Tag 18 is field 2, Sort. This and the cases below repeat the Expr pattern
                    // with their own tag and payload type.
                    case 18: {
                        global::BuildingBlocks.CommonLinq.Contracts.CommonLinqQueryDatasetTransformDefinitionSort subBuilder = new global::BuildingBlocks.CommonLinq.Contracts.CommonLinqQueryDatasetTransformDefinitionSort();
                        if (valueCase_ == ValueOneofCase.Sort) {
                            subBuilder.MergeFrom(Sort);
                        }
                        input.ReadMessage(subBuilder);
                        Sort = subBuilder;
                        break;
                    }
                    case 26: {
                        global::BuildingBlocks.CommonLinq.Contracts.CommonLinqInitObjectExpression subBuilder = new global::BuildingBlocks.CommonLinq.Contracts.CommonLinqInitObjectExpression();
                        if (valueCase_ == ValueOneofCase.Project) {
                            subBuilder.MergeFrom(Project);
                        }
                        input.ReadMessage(subBuilder);
                        Project = subBuilder;
                        break;
                    }
                    case 34: {
                        global::BuildingBlocks.CommonLinq.Contracts.CommonLinqQueryDatasetTransformDefinitionGroup subBuilder = new global::BuildingBlocks.CommonLinq.Contracts.CommonLinqQueryDatasetTransformDefinitionGroup();
                        if (valueCase_ == ValueOneofCase.Group) {
                            subBuilder.MergeFrom(Group);
                        }
                        input.ReadMessage(subBuilder);
                        Group = subBuilder;
                        break;
                    }
                    case 42: {
                        global::BuildingBlocks.CommonLinq.Contracts.CommonLinqQueryDatasetTransformDefinitionJoin subBuilder = new global::BuildingBlocks.CommonLinq.Contracts.CommonLinqQueryDatasetTransformDefinitionJoin();
                        if (valueCase_ == ValueOneofCase.Join) {
                            subBuilder.MergeFrom(Join);
                        }
                        input.ReadMessage(subBuilder);
                        Join = subBuilder;
                        break;
                    }
                    case 50: {
                        global::BuildingBlocks.CommonLinq.Contracts.CommonLinqQueryDatasetTransformDefinitionPage subBuilder = new global::BuildingBlocks.CommonLinq.Contracts.CommonLinqQueryDatasetTransformDefinitionPage();
                        if (valueCase_ == ValueOneofCase.Page) {
                            subBuilder.MergeFrom(Page);
                        }
                        input.ReadMessage(subBuilder);
                        Page = subBuilder;
                        break;
                    }
                    case 58: {
                        global::BuildingBlocks.CommonLinq.Contracts.CommonLinqQueryDatasetTransformDefinitionDistinct subBuilder = new global::BuildingBlocks.CommonLinq.Contracts.CommonLinqQueryDatasetTransformDefinitionDistinct();
                        if (valueCase_ == ValueOneofCase.Distinct) {
                            subBuilder.MergeFrom(Distinct);
                        }
                        input.ReadMessage(subBuilder);
                        Distinct = subBuilder;
                        break;
                    }
                    case 66: {
                        global::BuildingBlocks.CommonLinq.Contracts.CommonLinqQueryDatasetTransformDefinitionUnion subBuilder = new global::BuildingBlocks.CommonLinq.Contracts.CommonLinqQueryDatasetTransformDefinitionUnion();
                        if (valueCase_ == ValueOneofCase.Union) {
                            subBuilder.MergeFrom(Union);
                        }
                        input.ReadMessage(subBuilder);
                        Union = subBuilder;
                        break;
                    }
                    case 74: {
                        global::BuildingBlocks.CommonLinq.Contracts.CommonLinqFieldNameOrExpression subBuilder = new global::BuildingBlocks.CommonLinq.Contracts.CommonLinqFieldNameOrExpression();
                        if (valueCase_ == ValueOneofCase.Unwind) {
                            subBuilder.MergeFrom(Unwind);
                        }
                        input.ReadMessage(subBuilder);
                        Unwind = subBuilder;
                        break;
                    }
                    // Tag 82 is field 10, Filter. A Filter read after an Expr in the same input
                    // replaces it, because both share the single value slot.
                    case 82: {
                        global::BuildingBlocks.CommonLinq.Contracts.CommonLinqExpression subBuilder = new global::BuildingBlocks.CommonLinq.Contracts.CommonLinqExpression();
                        if (valueCase_ == ValueOneofCase.Filter) {
                            subBuilder.MergeFrom(Filter);
                        }
                        input.ReadMessage(subBuilder);
                        Filter = subBuilder;
                        break;
                    }
                }
            }
        }
    }
}
