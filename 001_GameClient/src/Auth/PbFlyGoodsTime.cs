/*
 * Holds one protobuf message with seven scalar fields: two 64-bit values, one bool and four 32-bit
 * integers, each stored in a private backing field behind a plain property. Bytes arrive through
 * MergeFrom(CodedInputStream), which hands control to InternalMergeFrom; that method reads tag by
 * tag and assigns properties. Output goes the reverse way: WriteTo calls InternalWriteTo, and
 * CalculateSize must predict exactly the bytes that method emits. Fields left at zero or false are
 * never written. Any tag the reader does not recognise is kept in _unknownFields, so a
 * parse-then-write round trip passes it on unchanged.
 */
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Auth {
#region Messages
[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
[global::System.Runtime.CompilerServices.CompilerGenerated]
[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
public sealed partial class PbFlyGoodsTime : pb::IMessage<PbFlyGoodsTime>
    , pb::IBufferMessage
{
  /// <summary>
  /// One parser is shared by every caller of Parser; its factory hands each parse a fresh empty
  /// instance, so no state carries over between parses.
  /// </summary>
  private static readonly pb::MessageParser<PbFlyGoodsTime> _parser = new pb::MessageParser<PbFlyGoodsTime>(() => new PbFlyGoodsTime());
  /// <summary>
  /// Stays null until a tag that InternalMergeFrom does not match is read. Equals, GetHashCode,
  /// CalculateSize and InternalWriteTo all take it into account.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public static pb::MessageParser<PbFlyGoodsTime> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public static pbr::MessageDescriptor Descriptor {
    // Resolves to the first message type in the file descriptor held by PbFlyGoodsTimeReflection,
    // so this class must stay first in that file's message list.
    get { return global::Auth.PbFlyGoodsTimeReflection.Descriptor.MessageTypes[0]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public PbFlyGoodsTime() {
    OnConstruction();
  }

  /// <summary>
  /// If no other part of this partial class implements this hook, both constructor calls to it do
  /// nothing.
  /// </summary>
  partial void OnConstruction();

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public PbFlyGoodsTime(PbFlyGoodsTime other) : this() {
    // Every field is a value type, so assignment gives a full copy. The unknown-field set is
    // cloned so the two messages never share it.
    refreshTime_ = other.refreshTime_;
    first_ = other.first_;
    createNum_ = other.createNum_;
    createTime_ = other.createTime_;
    decNum_ = other.decNum_;
    todayColorNum_ = other.todayColorNum_;
    commonStarNum_ = other.commonStarNum_;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    OnConstruction();
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public PbFlyGoodsTime Clone() {
    return new PbFlyGoodsTime(this);
  }

  /// <summary>Field number for the "RefreshTime" field.</summary>
  public const int RefreshTimeFieldNumber = 1;
  /// <summary>
  /// Field 1 is carried as a varint int64, and its zero value means "not present" on the wire.
  /// </summary>
  private long refreshTime_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public long RefreshTime {
    get { return refreshTime_; }
    set {
      refreshTime_ = value;
    }
  }

  /// <summary>Field number for the "First" field.</summary>
  public const int FirstFieldNumber = 2;
  private bool first_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool First {
    get { return first_; }
    set {
      first_ = value;
    }
  }

  /// <summary>Field number for the "CreateNum" field.</summary>
  public const int CreateNumFieldNumber = 3;
  private int createNum_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public int CreateNum {
    get { return createNum_; }
    set {
      createNum_ = value;
    }
  }

  /// <summary>Field number for the "CreateTime" field.</summary>
  public const int CreateTimeFieldNumber = 4;
  private long createTime_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public long CreateTime {
    get { return createTime_; }
    set {
      createTime_ = value;
    }
  }

  /// <summary>Field number for the "DecNum" field.</summary>
  public const int DecNumFieldNumber = 5;
  private int decNum_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public int DecNum {
    get { return decNum_; }
    set {
      decNum_ = value;
    }
  }

  /// <summary>Field number for the "TodayColorNum" field.</summary>
  public const int TodayColorNumFieldNumber = 6;
  private int todayColorNum_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public int TodayColorNum {
    get { return todayColorNum_; }
    set {
      todayColorNum_ = value;
    }
  }

  /// <summary>Field number for the "CommonStarNum" field.</summary>
  public const int CommonStarNumFieldNumber = 7;
  private int commonStarNum_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public int CommonStarNum {
    get { return commonStarNum_; }
    set {
      commonStarNum_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override bool Equals(object other) {
    // For a non-PbFlyGoodsTime argument the "as" cast yields null, so the typed overload returns
    // false.
    return Equals(other as PbFlyGoodsTime);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool Equals(PbFlyGoodsTime other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // Compares the fields one by one in field-number order and stops at the first difference.
    if (RefreshTime != other.RefreshTime) return false;
    if (First != other.First) return false;
    if (CreateNum != other.CreateNum) return false;
    if (CreateTime != other.CreateTime) return false;
    if (DecNum != other.DecNum) return false;
    if (TodayColorNum != other.TodayColorNum) return false;
    if (CommonStarNum != other.CommonStarNum) return false;
    // The static object.Equals treats two null sets as equal, so messages with no unknown fields
    // compare equal here.
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override int GetHashCode() {
    // Starts at 1 and XORs in the hash of each non-default field, so a message with all defaults
    // hashes to 1. Equal messages have equal fields and therefore equal hashes, which keeps this
    // consistent with Equals.
    int hash = 1;
    if (RefreshTime != 0L) hash ^= RefreshTime.GetHashCode();
    if (First != false) hash ^= First.GetHashCode();
    if (CreateNum != 0) hash ^= CreateNum.GetHashCode();
    if (CreateTime != 0L) hash ^= CreateTime.GetHashCode();
    if (DecNum != 0) hash ^= DecNum.GetHashCode();
    if (TodayColorNum != 0) hash ^= TodayColorNum.GetHashCode();
    if (CommonStarNum != 0) hash ^= CommonStarNum.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void WriteTo(pb::CodedOutputStream output) {
    // WriteRawMessage wraps the stream in a write context and calls InternalWriteTo below.
    output.WriteRawMessage(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
    // Each tag is (field number << 3) | 0, where wire type 0 means varint. For example, field 1
    // gives tag 8 and field 7 gives 56 = 7 << 3. Fields equal to zero or false are skipped, so a
    // default message writes nothing but its unknown fields.
    if (RefreshTime != 0L) {
      output.WriteRawTag(8);
      output.WriteInt64(RefreshTime);
    }
    if (First != false) {
      output.WriteRawTag(16);
      output.WriteBool(First);
    }
    if (CreateNum != 0) {
      output.WriteRawTag(24);
      output.WriteInt32(CreateNum);
    }
    if (CreateTime != 0L) {
      output.WriteRawTag(32);
      output.WriteInt64(CreateTime);
    }
    if (DecNum != 0) {
      output.WriteRawTag(40);
      output.WriteInt32(DecNum);
    }
    if (TodayColorNum != 0) {
      output.WriteRawTag(48);
      output.WriteInt32(TodayColorNum);
    }
    if (CommonStarNum != 0) {
      output.WriteRawTag(56);
      output.WriteInt32(CommonStarNum);
    }
    // Unknown fields are appended after the known fields, in the order they were read.
    if (_unknownFields != null) {
      _unknownFields.WriteTo(ref output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public int CalculateSize() {
    // Must apply the same non-default conditions as InternalWriteTo, or the size prefix will
    // disagree with the bytes written. Every tag takes one byte because all field numbers are 15
    // or below.
    int size = 0;
    if (RefreshTime != 0L) {
      size += 1 + pb::CodedOutputStream.ComputeInt64Size(RefreshTime);
    }
    if (First != false) {
      // A bool costs one tag byte plus one value byte.
      size += 1 + 1;
    }
    if (CreateNum != 0) {
      // For CreateNum = 300 the varint needs 2 bytes, so the field adds 3. A negative int32 is
      // sign-extended to 10 varint bytes, which makes it cost 11.
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(CreateNum);
    }
    if (CreateTime != 0L) {
      size += 1 + pb::CodedOutputStream.ComputeInt64Size(CreateTime);
    }
    if (DecNum != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(DecNum);
    }
    if (TodayColorNum != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(TodayColorNum);
    }
    if (CommonStarNum != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(CommonStarNum);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void MergeFrom(PbFlyGoodsTime other) {
    // Merging from null leaves this message unchanged.
    if (other == null) {
      return;
    }
    // Only non-default values overwrite this message's values, so a merge can never reset a field
    // to 0 or false. To do that, assign the property directly.
    if (other.RefreshTime != 0L) {
      RefreshTime = other.RefreshTime;
    }
    if (other.First != false) {
      First = other.First;
    }
    if (other.CreateNum != 0) {
      CreateNum = other.CreateNum;
    }
    if (other.CreateTime != 0L) {
      CreateTime = other.CreateTime;
    }
    if (other.DecNum != 0) {
      DecNum = other.DecNum;
    }
    if (other.TodayColorNum != 0) {
      TodayColorNum = other.TodayColorNum;
    }
    if (other.CommonStarNum != 0) {
      CommonStarNum = other.CommonStarNum;
    }
    // Folds the other message's unknown fields into this one's set, creating the set if it is
    // null.
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void MergeFrom(pb::CodedInputStream input) {
    // ReadRawMessage sets up a parse context and calls InternalMergeFrom below.
    input.ReadRawMessage(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
    uint tag;
    // ReadTag returns 0 at the end of input, which ends the loop. If a tag appears more than once,
    // the later value overwrites the earlier one.
    while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
        default:
          // The tag includes the wire type, so a known field number sent with a different wire
          // type fails to match its case and is kept as an unknown field.
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
          break;
        case 8: {
          RefreshTime = input.ReadInt64();
          break;
        }
        case 16: {
          First = input.ReadBool();
          break;
        }
        case 24: {
          CreateNum = input.ReadInt32();
          break;
        }
        case 32: {
          CreateTime = input.ReadInt64();
          break;
        }
        case 40: {
          DecNum = input.ReadInt32();
          break;
        }
        case 48: {
          TodayColorNum = input.ReadInt32();
          break;
        }
        case 56: {
          CommonStarNum = input.ReadInt32();
          break;
        }
      }
    }
  }
}

#endregion
}
