/*
 * Represents a protobuf message with an operator string (field 1) and two nested
 * CommonLinqExpression operands, Rule1 and Rule2 (fields 2 and 3). It also provides deep copy,
 * value equality, hashing, binary serialization and parsing. Writing runs from WriteTo through
 * WriteRawMessage into InternalWriteTo, and reading runs from Parser or
 * MergeFrom(CodedInputStream) into InternalMergeFrom. Fields this type does not recognize are kept
 * in _unknownFields, so they survive a parse, copy, merge and re-write.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using BuildingBlocks.CommonLinq.Abstractions;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;

namespace BuildingBlocks.CommonLinq.Contracts;

[DebuggerDisplay("{ToString(),nq}")]
public sealed class CommonLinqExpressionRules2 :  AbstractCommonLinqExpression,IHasCommonLinqExpressionRules2, IHasCommonLinqExpressionOperation, IMessage<CommonLinqExpressionRules2>, IBufferMessage
{
    [DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static MessageParser<CommonLinqExpressionRules2> Parser { get { return _parser; } }

    [DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static MessageDescriptor Descriptor {
      // Index 5 selects the sixth message type listed in the CommonLinqDtoReflection file
      // descriptor.
      get { return global::BuildingBlocks.CommonLinq.Contracts.CommonLinqDtoReflection.Descriptor.MessageTypes[5]; }
    }

    [DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    MessageDescriptor IMessage.Descriptor {
      get { return Descriptor; }
    }
    /// <summary>
    /// Stays null until InternalMergeFrom meets an unrecognized tag or a merge or copy brings
    /// unknown fields in. It is written back out and counted in size, equality and hash.
    /// </summary>
    private UnknownFieldSet _unknownFields;
    [DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommonLinqExpressionRules2() {
    }

    [DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommonLinqExpressionRules2(CommonLinqExpressionRules2 other) : this() {
      op_ = other.op_;
      // The operands are cloned, so changing the copy's sub-expressions does not affect the
      // original. The string can be shared because strings are immutable.
      rule1_ = other.rule1_ != null ? other.rule1_.Clone() : null;
      rule2_ = other.rule2_ != null ? other.rule2_.Clone() : null;
      _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
    }

    [DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public CommonLinqExpressionRules2 Clone() {
      return new CommonLinqExpressionRules2(this);
    }

    /// <summary>Field number for the "op" field.</summary>
    public const int OpFieldNumber = 1;
    /// <summary>
    /// The empty string counts as "not set". Writing, sizing, hashing and merging all skip it while
    /// it is empty.
    /// </summary>
    private string op_ = "";
    [DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Op {
      get { return op_; }
      set {
        // Rejecting null keeps the Op.Length checks in the other methods from throwing.
        op_ = ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "rule1" field.</summary>
    public const int Rule1FieldNumber = 2;
    private global::BuildingBlocks.CommonLinq.Contracts.CommonLinqExpression rule1_;
    [DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::BuildingBlocks.CommonLinq.Contracts.CommonLinqExpression Rule1 {
      get { return rule1_; }
      set {
        // Null is allowed and means the operand is absent. It is then left out of the wire output
        // and the size.
        rule1_ = value;
      }
    }

    /// <summary>Field number for the "rule2" field.</summary>
    public const int Rule2FieldNumber = 3;
    private global::BuildingBlocks.CommonLinq.Contracts.CommonLinqExpression rule2_;
    [DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::BuildingBlocks.CommonLinq.Contracts.CommonLinqExpression Rule2 {
      get { return rule2_; }
      set {
        rule2_ = value;
      }
    }

    [DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as CommonLinqExpressionRules2);
    }
    [DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(CommonLinqExpressionRules2 other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Op != other.Op) return false;
      // object.Equals treats two nulls as equal. For non-null operands it defers to
      // CommonLinqExpression's own Equals.
      if (!object.Equals(Rule1, other.Rule1)) return false;
      if (!object.Equals(Rule2, other.Rule2)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Starts at 1 and XORs in only the set fields. A message with every field at its default
      // therefore hashes to 1.
      int hash = 1;
      if (Op.Length != 0) hash ^= Op.GetHashCode();
      if (rule1_ != null) hash ^= Rule1.GetHashCode();
      if (rule2_ != null) hash ^= Rule2.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return JsonFormatter.ToDiagnosticString(this);
    }

    [DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void IBufferMessage.InternalWriteTo(ref WriteContext output) {
      if (Op.Length != 0) {
        // A tag is (field number << 3) | wire type. Field 1 with length-delimited type 2 gives 8+2
        // = 10, and likewise 18 = 16+2 for field 2 and 26 = 24+2 for field 3.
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
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }


    [DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (Op.Length != 0) {
        // The 1 is the one-byte tag. ComputeStringSize already includes the length prefix and the
        // UTF-8 bytes.
        size += 1 + CodedOutputStream.ComputeStringSize(Op);
      }
      if (rule1_ != null) {
        size += 1 + CodedOutputStream.ComputeMessageSize(Rule1);
      }
      if (rule2_ != null) {
        size += 1 + CodedOutputStream.ComputeMessageSize(Rule2);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(CommonLinqExpressionRules2 other) {
      // Merging from null leaves this message unchanged.
      if (other == null) {
        return;
      }
      if (other.Op.Length != 0) {
        // Only a non-empty op overwrites, so merging a message with an empty op never clears this
        // one.
        Op = other.Op;
      }
      if (other.rule1_ != null) {
        // A missing operand is created empty first, so the following MergeFrom works in both
        // cases.
        if (rule1_ == null) {
          Rule1 = new global::BuildingBlocks.CommonLinq.Contracts.CommonLinqExpression();
        }
        // Sub-expressions are merged field by field, not replaced. Fields already set in this
        // Rule1 remain unless other's Rule1 sets them.
        Rule1.MergeFrom(other.Rule1);
      }
      if (other.rule2_ != null) {
        if (rule2_ == null) {
          Rule2 = new global::BuildingBlocks.CommonLinq.Contracts.CommonLinqExpression();
        }
        Rule2.MergeFrom(other.Rule2);
      }
      _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void IBufferMessage.InternalMergeFrom(ref ParseContext input) {
        uint tag;
        // ReadTag returns 0 once the input for this message is used up, which ends the loop.
        while ((tag = input.ReadTag()) != 0) {
        // A low 3-bit value of 4 is the end-group wire type, so parsing of this message stops
        // there.
        if ((tag & 7) == 4) {
          // Abort on any end group tag.
          return;
        }
        switch(tag) {
          default:
            // Any other tag, including a known field number with an unexpected wire type, is
            // stored as an unknown field.
            _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            Op = input.ReadString();
            break;
          }
          case 18: {
            // If a field appears more than once in the input, it is merged into the existing
            // object instead of starting fresh.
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
        }
        }
    }
    
    /// <summary>
    /// The parser's factory builds an empty instance, and the bytes are then merged into it.
    /// </summary>
    private static readonly MessageParser<CommonLinqExpressionRules2> _parser = new MessageParser<CommonLinqExpressionRules2>(() => new CommonLinqExpressionRules2());
}
