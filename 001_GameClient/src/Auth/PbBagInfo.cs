/*
 * Holds one bag entry (the type comment says currency) as a Protocol Buffers message with three
 * scalars: a 64-bit Amount, a signed 32-bit Add delta, and a 64-bit Time of the last change.
 * Callers set the properties. WriteTo and CalculateSize then produce the proto3 wire form,
 * skipping zero fields, and Parser or MergeFrom read it back tag by tag. Its descriptor comes from
 * PbBagReflection, where this type is the first message. Unrecognised tags are kept in
 * _unknownFields and are written out again, compared and cloned with the rest.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Auth {

  /// <summary>
  ///货币
  /// </summary>
  public sealed class PbBagInfo : pb::IMessage<PbBagInfo>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Each parse starts from a fresh empty instance, so fields absent from the input stay 0.
    /// </summary>
    private static readonly pb::MessageParser<PbBagInfo> _parser = new pb::MessageParser<PbBagInfo>(() => new PbBagInfo());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::MessageParser<PbBagInfo> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Index 0 matches PbBagInfo being listed first among the type entries in PbBagReflection;
      // reordering that list would hand this class the wrong descriptor.
      get { return global::Auth.PbBagReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public PbBagInfo() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public PbBagInfo(PbBagInfo other) : this() {
      // All three fields are value types, so plain assignment already makes the copy independent.
      amount_ = other.amount_;
      add_ = other.add_;
      time_ = other.time_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public PbBagInfo Clone() {
      return new PbBagInfo(this);
    }

    /// <summary>Field number for the "amount" field.</summary>
    public const int AmountFieldNumber = 1;
    private long amount_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public long Amount {
      get { return amount_; }
      set {
        amount_ = value;
      }
    }

    /// <summary>Field number for the "add" field.</summary>
    public const int AddFieldNumber = 2;
    /// <summary>
    /// Add is a signed int32 sent as a plain varint, so a negative delta such as -1 costs 10 bytes
    /// on the wire.
    /// </summary>
    private int add_;
    /// <summary>
    ///增量 可正可负
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int Add {
      get { return add_; }
      set {
        add_ = value;
      }
    }

    /// <summary>Field number for the "time" field.</summary>
    public const int TimeFieldNumber = 3;
    private long time_;
    /// <summary>
    ///最近一次修改时间
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public long Time {
      get { return time_; }
      set {
        time_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as PbBagInfo);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Equals(PbBagInfo other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Compares every field, then the unknown sets, so two entries differing only in unrecognised
      // data are not equal.
      if (Amount != other.Amount) return false;
      if (Add != other.Add) return false;
      if (Time != other.Time) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      // Zero values are skipped, matching that zero fields are never written.
      if (Amount != 0L) hash ^= Amount.GetHashCode();
      if (Add != 0) hash ^= Add.GetHashCode();
      if (Time != 0L) hash ^= Time.GetHashCode();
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
      // Tag 8 is (1 << 3) | varint; Amount is only written when non-zero.
      if (Amount != 0L) {
        output.WriteRawTag(8);
        output.WriteInt64(Amount);
      }
      if (Add != 0) {
        // Tag 16 is (2 << 3) | varint for Add.
        output.WriteRawTag(16);
        output.WriteInt32(Add);
      }
      if (Time != 0L) {
        // Tag 24 is (3 << 3) | varint for Time.
        output.WriteRawTag(24);
        output.WriteInt64(Time);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (Amount != 0L) {
        // For example, Amount 1000 needs a 2-byte varint, so the field adds 1 + 2 = 3 bytes.
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(Amount);
      }
      if (Add != 0) {
        // For example, Add -1 adds 1 + 10 = 11 bytes, since negative int32 values use the 10-byte
        // form.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Add);
      }
      if (Time != 0L) {
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(Time);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(PbBagInfo other) {
      if (other == null) {
        return;
      }
      // Only non-zero values from other are copied, so a merge can never reset Amount, Add or Time
      // back to 0.
      if (other.Amount != 0L) {
        Amount = other.Amount;
      }
      if (other.Add != 0) {
        Add = other.Add;
      }
      if (other.Time != 0L) {
        Time = other.Time;
      }
      // Unknown data from both messages is combined, not replaced.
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
      // The loop ends when ReadTag returns 0 at the end of the input.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Unhandled tags are stored rather than rejected, so newer senders' extra fields
            // survive.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            // A repeated tag overwrites the earlier value; the last one read wins.
            Amount = input.ReadInt64();
            break;
          }
          case 16: {
            Add = input.ReadInt32();
            break;
          }
          case 24: {
            Time = input.ReadInt64();
            break;
          }
        }
      }
    }

  }

}

#endregion Designer generated code
