/*
 * Holds a filter node made of one operator string and five nested expression rules, and carries it
 * through Protocol Buffers. The copy constructor and Clone give deep copies, Equals and
 * GetHashCode compare field by field, and CalculateSize, InternalWriteTo and InternalMergeFrom
 * size, encode and decode the message. WriteTo and MergeFrom(CodedInputStream) hand off to the
 * library, which calls back into InternalWriteTo and InternalMergeFrom. Fields left at their
 * defaults (an empty Op or a null rule) are skipped everywhere, so an all-default message encodes
 * to zero bytes. Bytes with unrecognised tags are kept in _unknownFields and written out again
 * after the known fields.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace BuildingBlocks.CommonLinq.Contracts {

  #region Messages
  /// <summary>
  /// Represents a logical expression with exactly 5 rules
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class CommonLinqExpressionRules5 : global::BuildingBlocks.CommonLinq.Abstractions.AbstractCommonLinqExpression, global::BuildingBlocks.CommonLinq.Abstractions.IHasCommonLinqExpressionRules5, global::BuildingBlocks.CommonLinq.Abstractions.IHasCommonLinqExpressionOperation, pb::IMessage<CommonLinqExpressionRules5>
      , pb::IBufferMessage, pb::IMessage
  {
    /// <summary>
    /// Shared parser whose factory makes an empty instance, which parsing then fills through
    /// InternalMergeFrom.
    /// </summary>
    private static readonly pb::MessageParser<CommonLinqExpressionRules5> _parser = new pb::MessageParser<CommonLinqExpressionRules5>(() => new CommonLinqExpressionRules5());
    /// <summary>
    /// Holds fields read from the wire that this type does not recognise, so they survive a
    /// read-then-write round trip; it stays null until such a field arrives.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<CommonLinqExpressionRules5> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Looks up the schema entry by its position in the reflection file's message list, so this
      // index must stay in step with the order of messages there.
      get { return global::BuildingBlocks.CommonLinq.Contracts.CommonLinqDtoReflection.Descriptor.MessageTypes[8]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommonLinqExpressionRules5() {
      OnConstruction();
    }

    /// <summary>
    /// Partial hook run by every constructor, including the copy constructor; without an
    /// implementation the call has no effect.
    /// </summary>
    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommonLinqExpressionRules5(CommonLinqExpressionRules5 other) : this() {
      // Copies field by field. Op's string is shared because strings are immutable, each rule is
      // deep-copied through its own Clone so edits to the copy never reach the source, and a null
      // rule stays null.
      op_ = other.op_;
      rule1_ = other.rule1_ != null ? other.rule1_.Clone() : null;
      rule2_ = other.rule2_ != null ? other.rule2_.Clone() : null;
      rule3_ = other.rule3_ != null ? other.rule3_.Clone() : null;
      rule4_ = other.rule4_ != null ? other.rule4_.Clone() : null;
      rule5_ = other.rule5_ != null ? other.rule5_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommonLinqExpressionRules5 Clone() {
      return new CommonLinqExpressionRules5(this);
    }

    /// <summary>Field number for the "op" field.</summary>
    public const int OpFieldNumber = 1;
    private string op_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Op {
      get { return op_; }
      set {
        // Null is rejected with ArgumentNullException; an unset operator is the empty string,
        // which is also the value skipped on the wire.
        op_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "rule1" field.</summary>
    public const int Rule1FieldNumber = 2;
    private global::BuildingBlocks.CommonLinq.Contracts.CommonLinqExpression rule1_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::BuildingBlocks.CommonLinq.Contracts.CommonLinqExpression Rule1 {
      get { return rule1_; }
      set {
        // Null is allowed and means the rule is absent, so it is left out of the size, the output,
        // the hash and any merge.
        rule1_ = value;
      }
    }

    /// <summary>Field number for the "rule2" field.</summary>
    public const int Rule2FieldNumber = 3;
    private global::BuildingBlocks.CommonLinq.Contracts.CommonLinqExpression rule2_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::BuildingBlocks.CommonLinq.Contracts.CommonLinqExpression Rule2 {
      get { return rule2_; }
      set {
        rule2_ = value;
      }
    }

    /// <summary>Field number for the "rule3" field.</summary>
    public const int Rule3FieldNumber = 4;
    private global::BuildingBlocks.CommonLinq.Contracts.CommonLinqExpression rule3_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::BuildingBlocks.CommonLinq.Contracts.CommonLinqExpression Rule3 {
      get { return rule3_; }
      set {
        rule3_ = value;
      }
    }

    /// <summary>Field number for the "rule4" field.</summary>
    public const int Rule4FieldNumber = 5;
    private global::BuildingBlocks.CommonLinq.Contracts.CommonLinqExpression rule4_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::BuildingBlocks.CommonLinq.Contracts.CommonLinqExpression Rule4 {
      get { return rule4_; }
      set {
        rule4_ = value;
      }
    }

    /// <summary>Field number for the "rule5" field.</summary>
    public const int Rule5FieldNumber = 6;
    private global::BuildingBlocks.CommonLinq.Contracts.CommonLinqExpression rule5_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::BuildingBlocks.CommonLinq.Contracts.CommonLinqExpression Rule5 {
      get { return rule5_; }
      set {
        rule5_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      // Null or any other type arrives at the typed overload as null and yields false.
      return Equals(other as CommonLinqExpressionRules5);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(CommonLinqExpressionRules5 other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Compares by value in field order and stops at the first difference; rules go through
      // object.Equals, so two null rules count as equal while a null rule against a set one does
      // not.
      if (Op != other.Op) return false;
      if (!object.Equals(Rule1, other.Rule1)) return false;
      if (!object.Equals(Rule2, other.Rule2)) return false;
      if (!object.Equals(Rule3, other.Rule3)) return false;
      if (!object.Equals(Rule4, other.Rule4)) return false;
      if (!object.Equals(Rule5, other.Rule5)) return false;
      // Unknown fields count too, so two messages whose known fields match but whose unrecognised
      // data differs are unequal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Starts at 1 and XORs in the hash of each non-default field; default fields are skipped so
      // the hash agrees with Equals. Because XOR ignores order, swapping two rules leaves the hash
      // unchanged even though Equals then reports a difference.
      int hash = 1;
      if (Op.Length != 0) hash ^= Op.GetHashCode();
      if (rule1_ != null) hash ^= Rule1.GetHashCode();
      if (rule2_ != null) hash ^= Rule2.GetHashCode();
      if (rule3_ != null) hash ^= Rule3.GetHashCode();
      if (rule4_ != null) hash ^= Rule4.GetHashCode();
      if (rule5_ != null) hash ^= Rule5.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // Renders the message as diagnostic JSON, which the DebuggerDisplay attribute also shows.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // The library drives the write and calls InternalWriteTo below.
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (Op.Length != 0) {
        // Each tag is the field number shifted left three bits, with wire type 2
        // (length-delimited) in the low bits: Op, field 1, gives (1<<3)|2 = 10, Rule1, field 2,
        // gives 18, and so on up to 50 for Rule5. Fields go out in field-number order, and each is
        // written only when it is non-default.
        output.WriteRawTag(10);
        output.WriteString(Op);
      }
      if (rule1_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(Rule1);
      }
      if (rule2_ != null) {
        output.WriteRawTag(26);
        output.WriteMessage(Rule2);
      }
      if (rule3_ != null) {
        output.WriteRawTag(34);
        output.WriteMessage(Rule3);
      }
      if (rule4_ != null) {
        output.WriteRawTag(42);
        output.WriteMessage(Rule4);
      }
      if (rule5_ != null) {
        output.WriteRawTag(50);
        output.WriteMessage(Rule5);
      }
      if (_unknownFields != null) {
        // Unknown fields are appended after the known ones.
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // Must agree byte for byte with InternalWriteTo, because the length prefix written for this
      // message when it is nested comes from this count. Each field costs one tag byte, since tags
      // up to 50 fit in a single varint byte, plus its length prefix and body: for example, Op
      // "and" costs 1 + 1 + 3 = 5.
      int size = 0;
      if (Op.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Op);
      }
      if (rule1_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Rule1);
      }
      if (rule2_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Rule2);
      }
      if (rule3_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Rule3);
      }
      if (rule4_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Rule4);
      }
      if (rule5_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Rule5);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(CommonLinqExpressionRules5 other) {
      // A null source is ignored instead of raising an error.
      if (other == null) {
        return;
      }
      // Op is overwritten just when the source carries a non-empty value, so a merge can never
      // clear Op back to empty.
      if (other.Op.Length != 0) {
        Op = other.Op;
      }
      // A set rule is merged into the existing one instead of replacing it, and an empty target is
      // created first when none exists; the nested rule's own MergeFrom decides how its fields
      // combine. A null source rule leaves the target rule as it was.
      if (other.rule1_ != null) {
        if (rule1_ == null) {
          Rule1 = new global::BuildingBlocks.CommonLinq.Contracts.CommonLinqExpression();
        }
        Rule1.MergeFrom(other.Rule1);
      }
      if (other.rule2_ != null) {
        if (rule2_ == null) {
          Rule2 = new global::BuildingBlocks.CommonLinq.Contracts.CommonLinqExpression();
        }
        Rule2.MergeFrom(other.Rule2);
      }
      if (other.rule3_ != null) {
        if (rule3_ == null) {
          Rule3 = new global::BuildingBlocks.CommonLinq.Contracts.CommonLinqExpression();
        }
        Rule3.MergeFrom(other.Rule3);
      }
      if (other.rule4_ != null) {
        if (rule4_ == null) {
          Rule4 = new global::BuildingBlocks.CommonLinq.Contracts.CommonLinqExpression();
        }
        Rule4.MergeFrom(other.Rule4);
      }
      if (other.rule5_ != null) {
        if (rule5_ == null) {
          Rule5 = new global::BuildingBlocks.CommonLinq.Contracts.CommonLinqExpression();
        }
        Rule5.MergeFrom(other.Rule5);
      }
      // Unknown fields from both messages are combined, so data neither side recognises is kept.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // Reads until the input ends, with the library calling InternalMergeFrom.
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // A zero tag marks the end of input and ends the loop.
      while ((tag = input.ReadTag()) != 0) {
      // Wire type 4 is an end-group marker; returning here lets an enclosing group reader consume
      // it.
      if ((tag & 7) == 4) {
        // Abort on any end group tag.
        return;
      }
      switch(tag) {
          default:
            // Unrecognised tags, including a known field number that arrives with a different wire
            // type, are stored instead of failing, so fields added by other senders pass through.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // A repeated Op overwrites the earlier value, so the last one read wins.
            Op = input.ReadString();
            break;
          }
          case 18: {
            // A rule that appears more than once is merged into the instance already built,
            // following the protobuf rule for repeated embedded messages.
            if (rule1_ == null) {
              Rule1 = new global::BuildingBlocks.CommonLinq.Contracts.CommonLinqExpression();
            }
            input.ReadMessage(Rule1);
            break;
          }
          case 26: {
            if (rule2_ == null) {
              Rule2 = new global::BuildingBlocks.CommonLinq.Contracts.CommonLinqExpression();
            }
            input.ReadMessage(Rule2);
            break;
          }
          case 34: {
            if (rule3_ == null) {
              Rule3 = new global::BuildingBlocks.CommonLinq.Contracts.CommonLinqExpression();
            }
            input.ReadMessage(Rule3);
            break;
          }
          case 42: {
            if (rule4_ == null) {
              Rule4 = new global::BuildingBlocks.CommonLinq.Contracts.CommonLinqExpression();
            }
            input.ReadMessage(Rule4);
            break;
          }
          case 50: {
            if (rule5_ == null) {
              Rule5 = new global::BuildingBlocks.CommonLinq.Contracts.CommonLinqExpression();
            }
            input.ReadMessage(Rule5);
            break;
          }
        }
      }
    }
  }
  #endregion
}

#endregion Designer generated code
