/*
 * Holds a recharge record with an int index and a long time value, serialised through the
 * Google.Protobuf runtime. Reading goes through Parser or MergeFrom(CodedInputStream) to
 * InternalMergeFrom. Writing goes through WriteTo to InternalWriteTo, and CalculateSize must count
 * exactly those bytes. Zero values are skipped on write, merge and hash, so zero and absent look
 * the same. Tags it does not recognise are kept in _unknownFields and written back out.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;

namespace Auth {

  /// <summary>充值数据</summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class PbShopRecharge : pb::IMessage<PbShopRecharge>
      , pb::IBufferMessage
  {
    /// <summary>
    /// A shared parser whose factory builds a fresh, all-zero instance for each parse.
    /// </summary>
    private static readonly pb::MessageParser<PbShopRecharge> _parser = new pb::MessageParser<PbShopRecharge>(() => new PbShopRecharge());

    /// <summary>
    /// Null until an unknown tag is read or merged, hence the null checks below.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::MessageParser<PbShopRecharge> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Index 4 selects this type from the message list of the PbShopReflection file descriptor.
      // It must track that list's order.
      get { return global::Auth.PbShopReflection.Descriptor.MessageTypes[4]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public PbShopRecharge() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public PbShopRecharge(PbShopRecharge other) : this() {
      // Both known fields are value types, so a plain copy is already independent of the original.
      curRechargeIndex_ = other.curRechargeIndex_;
      rechargeStarTime_ = other.rechargeStarTime_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public PbShopRecharge Clone() {
      return new PbShopRecharge(this);
    }

    /// <summary>Field number for the "CurRechargeIndex" field.</summary>
    public const int CurRechargeIndexFieldNumber = 1;
    /// <summary>
    /// Written as an int32 varint. A negative index would take 10 bytes.
    /// </summary>
    private int curRechargeIndex_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int CurRechargeIndex {
      get { return curRechargeIndex_; }
      set {
        curRechargeIndex_ = value;
      }
    }

    /// <summary>Field number for the "RechargeStarTime" field.</summary>
    public const int RechargeStarTimeFieldNumber = 2;
    /// <summary>
    /// Written as an int64 varint, so a large value can take up to 10 bytes.
    /// </summary>
    private long rechargeStarTime_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public long RechargeStarTime {
      get { return rechargeStarTime_; }
      set {
        rechargeStarTime_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override bool Equals(object other) {
      // A null result from the `as` cast makes the typed overload return false.
      return Equals(other as PbShopRecharge);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Equals(PbShopRecharge other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (CurRechargeIndex != other.CurRechargeIndex) return false;
      if (RechargeStarTime != other.RechargeStarTime) return false;
      // Unrecognised fields count toward equality too.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      // Example: with only CurRechargeIndex = 2 set, the hash is 1 ^ 2 = 3. A zero field
      // contributes nothing.
      if (CurRechargeIndex != 0) hash ^= CurRechargeIndex.GetHashCode();
      if (RechargeStarTime != 0L) hash ^= RechargeStarTime.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (CurRechargeIndex != 0) {
        // Tag 8 = (1 << 3) | 0, a varint for field 1.
        output.WriteRawTag(8);
        output.WriteInt32(CurRechargeIndex);
      }
      if (RechargeStarTime != 0L) {
        // Tag 16 = (2 << 3) | 0, a varint for field 2.
        output.WriteRawTag(16);
        output.WriteInt64(RechargeStarTime);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (CurRechargeIndex != 0) {
        // Example: CurRechargeIndex = 5 fits in one varint byte, so it adds 1 + 1 = 2 bytes.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(CurRechargeIndex);
      }
      if (RechargeStarTime != 0L) {
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(RechargeStarTime);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(PbShopRecharge other) {
      if (other == null) {
        return;
      }
      // A zero in the other message never resets a nonzero value here.
      if (other.CurRechargeIndex != 0) {
        CurRechargeIndex = other.CurRechargeIndex;
      }
      if (other.RechargeStarTime != 0L) {
        RechargeStarTime = other.RechargeStarTime;
      }
      // Returns the combined set, which must be stored back.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // Loops until ReadTag returns 0 at the end of the input or of the enclosing length.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Unmatched tags are kept so they survive a parse-and-write round trip.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            // If the field repeats in the input, the last value wins.
            CurRechargeIndex = input.ReadInt32();
            break;
          }
          case 16: {
            RechargeStarTime = input.ReadInt64();
            break;
          }
        }
      }
    }

  }

}

#endregion Designer generated code
