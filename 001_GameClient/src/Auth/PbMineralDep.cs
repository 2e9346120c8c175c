/*
 * Holds per-mineral state records, and a list wrapper for them, as protobuf messages that read and
 * write the proto3 binary wire format. PbMineralDepInfo carries eight scalar fields plus a
 * repeated int list of rewards. PbMineralDep carries a repeated list of PbMineralDepInfo, written
 * as nested length-delimited entries. Parsing goes through the static Parser or
 * MergeFrom(CodedInputStream), which both end in InternalMergeFrom; writing goes through WriteTo
 * into InternalWriteTo, and CalculateSize gives the byte count ahead of time. Fields equal to zero
 * are never written, so after a round trip a zero value and an absent one look the same, while
 * tags neither class knows are kept and written back out.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Auth {

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public sealed partial class PbMineralDepInfo : pb::IMessage<PbMineralDepInfo>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Shared, stateless factory: each parse creates a fresh empty instance through the
    /// parameterless constructor and merges the input into it.
    /// </summary>
    private static readonly pb::MessageParser<PbMineralDepInfo> _parser = new pb::MessageParser<PbMineralDepInfo>(() => new PbMineralDepInfo());
    /// <summary>
    /// Holds fields read from input whose tag matched no known case; it stays null until one is
    /// seen, and every use of it here checks for null first.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<PbMineralDepInfo> Parser { get { return _parser; } }

    /// <summary>
    /// Resolves by position, so index 0 must stay the first message type in the file descriptor
    /// built by PbMineralDepReflection, or reflection and JSON formatting would use the wrong field
    /// layout.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::Auth.PbMineralDepReflection.Descriptor.MessageTypes[0]; }
    }

    /// <summary>
    /// Explicit interface member, so callers holding only an IMessage reach the same static
    /// descriptor.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    /// <summary>
    /// Leaves every scalar at zero and the rewards list empty, which are the proto3 defaults.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public PbMineralDepInfo() {
      OnConstruction();
    }

    /// <summary>
    /// Partial hook with no body here; if no other part of the class defines it, the call in the
    /// constructor is dropped entirely.
    /// </summary>
    partial void OnConstruction();

    /// <summary>
    /// Copy constructor used by Clone; chaining to this() makes OnConstruction run for copies as
    /// well.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public PbMineralDepInfo(PbMineralDepInfo other) : this() {
      // The scalars are value types, so plain assignment gives the copy its own values.
      mineralID_ = other.mineralID_;
      mineralDepState_ = other.mineralDepState_;
      mineralStarLevel_ = other.mineralStarLevel_;
      cutTimes_ = other.cutTimes_;
      mineralCutTime_ = other.mineralCutTime_;
      remineTime_ = other.remineTime_;
      clearTimes_ = other.clearTimes_;
      videoTimes_ = other.videoTimes_;
      // The rewards list is cloned rather than shared, so adding to the copy's list leaves the
      // original's list as it was.
      rewards_ = other.rewards_.Clone();
      // Unknown fields are copied too, so a clone writes back the same extra tags as its source.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public PbMineralDepInfo Clone() {
      return new PbMineralDepInfo(this);
    }

    /// <summary>Field number for the "MineralID" field.</summary>
    public const int MineralIDFieldNumber = 1;
    /// <summary>
    /// Field 1, written with tag 8: field number 1 shifted left three bits, with varint wire type
    /// 0.
    /// </summary>
    private int mineralID_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int MineralID {
      get { return mineralID_; }
      set {
        mineralID_ = value;
      }
    }

    /// <summary>Field number for the "MineralDepState" field.</summary>
    public const int MineralDepStateFieldNumber = 2;
    /// <summary>
    /// Field 2, tag 16 (2 &lt;&lt; 3, varint).
    /// </summary>
    private int mineralDepState_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int MineralDepState {
      get { return mineralDepState_; }
      set {
        mineralDepState_ = value;
      }
    }

    /// <summary>Field number for the "MineralStarLevel" field.</summary>
    public const int MineralStarLevelFieldNumber = 3;
    private int mineralStarLevel_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int MineralStarLevel {
      get { return mineralStarLevel_; }
      set {
        mineralStarLevel_ = value;
      }
    }

    /// <summary>Field number for the "CutTimes" field.</summary>
    public const int CutTimesFieldNumber = 4;
    private int cutTimes_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CutTimes {
      get { return cutTimes_; }
      set {
        cutTimes_ = value;
      }
    }

    /// <summary>Field number for the "MineralCutTime" field.</summary>
    public const int MineralCutTimeFieldNumber = 5;
    /// <summary>
    /// Field 5 is a 64-bit varint with tag 40; unlike the int fields it is sized with
    /// ComputeInt64Size.
    /// </summary>
    private long mineralCutTime_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public long MineralCutTime {
      get { return mineralCutTime_; }
      set {
        mineralCutTime_ = value;
      }
    }

    /// <summary>Field number for the "RemineTime" field.</summary>
    public const int RemineTimeFieldNumber = 6;
    /// <summary>
    /// Field 6, also a 64-bit varint, tag 48.
    /// </summary>
    private long remineTime_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public long RemineTime {
      get { return remineTime_; }
      set {
        remineTime_ = value;
      }
    }

    /// <summary>Field number for the "ClearTimes" field.</summary>
    public const int ClearTimesFieldNumber = 7;
    private int clearTimes_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int ClearTimes {
      get { return clearTimes_; }
      set {
        clearTimes_ = value;
      }
    }

    /// <summary>Field number for the "VideoTimes" field.</summary>
    public const int VideoTimesFieldNumber = 8;
    /// <summary>
    /// Field 8, tag 64; the last scalar field, so the writer emits it just before the rewards.
    /// </summary>
    private int videoTimes_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int VideoTimes {
      get { return videoTimes_; }
      set {
        videoTimes_ = value;
      }
    }

    /// <summary>Field number for the "Rewards" field.</summary>
    public const int RewardsFieldNumber = 9;
    /// <summary>
    /// Codec for field 9 with tag 74 (9 &lt;&lt; 3 | 2, length-delimited), so rewards are written
    /// packed: one tag, a length, then the varints back to back.
    /// </summary>
    private static readonly pb::FieldCodec<int> _repeated_rewards_codec
        = pb::FieldCodec.ForInt32(74);
    /// <summary>
    /// Readonly and never null; with no setter, callers edit the list in place through Rewards.
    /// </summary>
    private readonly pbc::RepeatedField<int> rewards_ = new pbc::RepeatedField<int>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<int> Rewards {
      get { return rewards_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      // Any other type, or null, becomes null through the as-cast and so compares unequal.
      return Equals(other as PbMineralDepInfo);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(PbMineralDepInfo other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      // Same reference short-circuits to true without walking the fields.
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Compares field by field and stops at the first mismatch.
      if (MineralID != other.MineralID) return false;
      if (MineralDepState != other.MineralDepState) return false;
      if (MineralStarLevel != other.MineralStarLevel) return false;
      if (CutTimes != other.CutTimes) return false;
      if (MineralCutTime != other.MineralCutTime) return false;
      if (RemineTime != other.RemineTime) return false;
      if (ClearTimes != other.ClearTimes) return false;
      if (VideoTimes != other.VideoTimes) return false;
      // RepeatedField equality compares the count and each element in order, so rewards [1,2] and
      // [2,1] are unequal.
      if(!rewards_.Equals(other.rewards_)) return false;
      // Static object.Equals treats two null unknown-field sets as equal and null against non-null
      // as unequal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      // Zero scalars are skipped, matching the writer; two messages that Equals accepts have the
      // same zeros and so still hash the same.
      int hash = 1;
      if (MineralID != 0) hash ^= MineralID.GetHashCode();
      if (MineralDepState != 0) hash ^= MineralDepState.GetHashCode();
      if (MineralStarLevel != 0) hash ^= MineralStarLevel.GetHashCode();
      if (CutTimes != 0) hash ^= CutTimes.GetHashCode();
      if (MineralCutTime != 0L) hash ^= MineralCutTime.GetHashCode();
      if (RemineTime != 0L) hash ^= RemineTime.GetHashCode();
      if (ClearTimes != 0) hash ^= ClearTimes.GetHashCode();
      if (VideoTimes != 0) hash ^= VideoTimes.GetHashCode();
      // The rewards hash is included even when the list is empty.
      hash ^= rewards_.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // Produces JSON text meant for logs and debugging.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // Hands off to the buffer-based writer below through the IBufferMessage path.
      output.WriteRawMessage(this);
    }

    /// <summary>
    /// Writes fields in ascending field-number order and skips each one that is zero; for example,
    /// MineralID = 300 with everything else empty gives the bytes 08 AC 02.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (MineralID != 0) {
        output.WriteRawTag(8);
        output.WriteInt32(MineralID);
      }
      if (MineralDepState != 0) {
        output.WriteRawTag(16);
        output.WriteInt32(MineralDepState);
      }
      if (MineralStarLevel != 0) {
        output.WriteRawTag(24);
        output.WriteInt32(MineralStarLevel);
      }
      if (CutTimes != 0) {
        output.WriteRawTag(32);
        output.WriteInt32(CutTimes);
      }
      if (MineralCutTime != 0L) {
        output.WriteRawTag(40);
        output.WriteInt64(MineralCutTime);
      }
      if (RemineTime != 0L) {
        output.WriteRawTag(48);
        output.WriteInt64(RemineTime);
      }
      if (ClearTimes != 0) {
        output.WriteRawTag(56);
        output.WriteInt32(ClearTimes);
      }
      if (VideoTimes != 0) {
        output.WriteRawTag(64);
        output.WriteInt32(VideoTimes);
      }
      // Writes nothing when rewards is empty; otherwise it writes a single packed entry under tag
      // 74.
      rewards_.WriteTo(ref output, _repeated_rewards_codec);
      // Unknown fields always go last, so their position relative to known fields is not kept from
      // the input.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    /// <summary>
    /// Must count exactly what InternalWriteTo writes; each set scalar adds one tag byte because
    /// every field number is below 16. For example, MineralID = 300 adds 1 + 2 = 3 bytes, while a
    /// negative int32 takes 10 bytes because it is sign-extended to 64 bits.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (MineralID != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(MineralID);
      }
      if (MineralDepState != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(MineralDepState);
      }
      if (MineralStarLevel != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(MineralStarLevel);
      }
      if (CutTimes != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(CutTimes);
      }
      // A 64-bit value such as a large time stamp can take up to ten bytes plus its tag byte.
      if (MineralCutTime != 0L) {
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(MineralCutTime);
      }
      if (RemineTime != 0L) {
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(RemineTime);
      }
      if (ClearTimes != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(ClearTimes);
      }
      if (VideoTimes != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(VideoTimes);
      }
      // For a non-empty list this counts one tag byte, the length varint and the summed varint
      // sizes; an empty list adds 0.
      size += rewards_.CalculateSize(_repeated_rewards_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// Proto3 merge rules: a nonzero value in other overwrites this one and a zero leaves this one
    /// alone, so merging can never reset a field back to zero.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(PbMineralDepInfo other) {
      // Merging null is a no-op rather than an error.
      if (other == null) {
        return;
      }
      if (other.MineralID != 0) {
        MineralID = other.MineralID;
      }
      if (other.MineralDepState != 0) {
        MineralDepState = other.MineralDepState;
      }
      if (other.MineralStarLevel != 0) {
        MineralStarLevel = other.MineralStarLevel;
      }
      if (other.CutTimes != 0) {
        CutTimes = other.CutTimes;
      }
      if (other.MineralCutTime != 0L) {
        MineralCutTime = other.MineralCutTime;
      }
      if (other.RemineTime != 0L) {
        RemineTime = other.RemineTime;
      }
      if (other.ClearTimes != 0) {
        ClearTimes = other.ClearTimes;
      }
      if (other.VideoTimes != 0) {
        VideoTimes = other.VideoTimes;
      }
      // Rewards are appended, not replaced: merging [5] into [1,2] gives [1,2,5].
      rewards_.Add(other.rewards_);
      // Combines both unknown-field sets, so extra tags from both sources are written out later.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // Merges into existing values without clearing them first; to get a fresh message, parse
      // into a new instance through Parser.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input or of the enclosing length-delimited block,
      // which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          // Any unrecognized tag, including a known field number with an unexpected wire type, is
          // stored in _unknownFields rather than dropped.
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          // Scalar cases simply assign, so if a tag repeats, the last value read wins.
          case 8: {
            MineralID = input.ReadInt32();
            break;
          }
          case 16: {
            MineralDepState = input.ReadInt32();
            break;
          }
          case 24: {
            MineralStarLevel = input.ReadInt32();
            break;
          }
          case 32: {
            CutTimes = input.ReadInt32();
            break;
          }
          case 40: {
            MineralCutTime = input.ReadInt64();
            break;
          }
          case 48: {
            RemineTime = input.ReadInt64();
            break;
          }
          case 56: {
            ClearTimes = input.ReadInt32();
            break;
          }
          case 64: {
            VideoTimes = input.ReadInt32();
            break;
          }
          // Both encodings of field 9 are accepted: 72 is one unpacked varint and 74 a packed
          // block, and AddEntriesFrom appends in either case.
          case 72:
          case 74: {
            rewards_.AddEntriesFrom(ref input, _repeated_rewards_codec);
            break;
          }
        }
      }
    }

  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGenerated]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public sealed partial class PbMineralDep : pb::IMessage<PbMineralDep>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Parser for the list message; each parse starts from a fresh, empty PbMineralDep.
    /// </summary>
    private static readonly pb::MessageParser<PbMineralDep> _parser = new pb::MessageParser<PbMineralDep>(() => new PbMineralDep());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<PbMineralDep> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Index 1 is the second message type in the same file descriptor, so it depends on the same
      // declaration order as PbMineralDepInfo's index 0.
      get { return global::Auth.PbMineralDepReflection.Descriptor.MessageTypes[1]; }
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
    public PbMineralDep() {
      // Starts with an empty Infos list.
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public PbMineralDep(PbMineralDep other) : this() {
      // RepeatedField.Clone also clones each PbMineralDepInfo, so the copy does not share nested
      // entries with the source.
      infos_ = other.infos_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public PbMineralDep Clone() {
      return new PbMineralDep(this);
    }

    /// <summary>Field number for the "Infos" field.</summary>
    public const int InfosFieldNumber = 1;
    /// <summary>
    /// Tag 10 is field 1 with wire type 2; each entry is written as its own length-prefixed
    /// PbMineralDepInfo and read back with that type's Parser.
    /// </summary>
    private static readonly pb::FieldCodec<global::Auth.PbMineralDepInfo> _repeated_infos_codec
        = pb::FieldCodec.ForMessage(10, global::Auth.PbMineralDepInfo.Parser);
    /// <summary>
    /// Entries are kept in wire order; entries with the same MineralID are neither combined nor
    /// detected here.
    /// </summary>
    private readonly pbc::RepeatedField<global::Auth.PbMineralDepInfo> infos_ = new pbc::RepeatedField<global::Auth.PbMineralDepInfo>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<global::Auth.PbMineralDepInfo> Infos {
      get { return infos_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as PbMineralDep);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(PbMineralDep other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Walks both lists in order and calls PbMineralDepInfo.Equals on each pair, so equal entries
      // in a different order make the lists unequal.
      if(!infos_.Equals(other.infos_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      // The list hash is built from the hash of each contained info.
      hash ^= infos_.GetHashCode();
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
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Writes one tag-10 entry per info in list order; an empty list with no unknown fields
      // serializes to zero bytes.
      infos_.WriteTo(ref output, _repeated_infos_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      // Each entry costs one tag byte, a length varint and the nested message's own CalculateSize.
      size += infos_.CalculateSize(_repeated_infos_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// Appends the infos of other after this list's infos; two entries with the same MineralID end
    /// up side by side rather than combined.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(PbMineralDep other) {
      if (other == null) {
        return;
      }
      infos_.Add(other.infos_);
      // Unknown fields of both messages are combined in the same way as for PbMineralDepInfo.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // The loop ends when ReadTag returns 0 at the end of the input or of the enclosing length
      // limit.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Tags other than 10 are kept in _unknownFields so they survive re-serialization.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // Each tag-10 occurrence reads one nested PbMineralDepInfo and appends it, so
            // occurrences spread through the input are all kept in order.
            infos_.AddEntriesFrom(ref input, _repeated_infos_codec);
            break;
          }
        }
      }
    }

  }

}

#endregion Designer generated code
