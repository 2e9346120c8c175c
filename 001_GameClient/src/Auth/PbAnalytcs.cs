/*
 * Holds a set of play statistics as a Protocol Buffers message: a save-day number, three repeated
 * lists (play counts, clear speeds, prop-use counts) and four scalar totals. Callers fill it
 * through the properties. WriteTo and CalculateSize then emit it in proto3 wire form, skipping
 * every scalar that is zero. Parser and MergeFrom rebuild it by reading one tag at a time,
 * appending to the lists and overwriting the scalars. Tags it does not recognise are kept in
 * _unknownFields, so they survive a read-then-write round trip. Equals, GetHashCode and Clone all
 * take that set into account.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Auth {

  /// <summary>
  ///服务器每日管理
  /// </summary>
  public sealed class PbAnalytcs : pb::IMessage<PbAnalytcs>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Creates an empty instance for each parse and then fills it through MergeFrom, so a parsed
    /// message starts with all fields at their defaults.
    /// </summary>
    private static readonly pb::MessageParser<PbAnalytcs> _parser = new pb::MessageParser<PbAnalytcs>(() => new PbAnalytcs());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::MessageParser<PbAnalytcs> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Picks the descriptor by position 0 in PbAnalytcsReflection's message list, so that list's
      // order decides which descriptor this returns.
      get { return global::Auth.PbAnalytcsReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public PbAnalytcs() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public PbAnalytcs(PbAnalytcs other) : this() {
      lastSaveDay_ = other.lastSaveDay_;
      // The lists are cloned rather than shared, so changing the copy's lists leaves the source
      // untouched. Scalars are plain value copies.
      playTime_ = other.playTime_.Clone();
      tPlayTime_ = other.tPlayTime_;
      clearSpeed_ = other.clearSpeed_.Clone();
      tUseTime_ = other.tUseTime_;
      tClearNum_ = other.tClearNum_;
      propTimes_ = other.propTimes_.Clone();
      tPropTimes_ = other.tPropTimes_;
      // The unknown fields are copied too, so a clone still writes any unrecognised data it was
      // read with.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public PbAnalytcs Clone() {
      return new PbAnalytcs(this);
    }

    /// <summary>Field number for the "lastSaveDay" field.</summary>
    public const int LastSaveDayFieldNumber = 1;
    private int lastSaveDay_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int LastSaveDay {
      get { return lastSaveDay_; }
      set {
        lastSaveDay_ = value;
      }
    }

    /// <summary>Field number for the "playTime" field.</summary>
    public const int PlayTimeFieldNumber = 2;
    /// <summary>
    /// Tag 18 is (field 2 &lt;&lt; 3) | wire type 2, so the int list is written packed as one
    /// length-delimited block.
    /// </summary>
    private static readonly pb::FieldCodec<int> _repeated_playTime_codec
        = pb::FieldCodec.ForInt32(18);
    /// <summary>
    /// The list is readonly and has only a getter, so callers edit its contents in place but can
    /// never replace or null it.
    /// </summary>
    private readonly pbc::RepeatedField<int> playTime_ = new pbc::RepeatedField<int>();
    /// <summary>
    ///一级关卡玩的次数
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pbc::RepeatedField<int> PlayTime {
      get { return playTime_; }
    }

    /// <summary>Field number for the "tPlayTime" field.</summary>
    public const int TPlayTimeFieldNumber = 3;
    private int tPlayTime_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int TPlayTime {
      get { return tPlayTime_; }
      set {
        tPlayTime_ = value;
      }
    }

    /// <summary>Field number for the "clearSpeed" field.</summary>
    public const int ClearSpeedFieldNumber = 4;
    /// <summary>
    /// Tag 34 is (4 &lt;&lt; 3) | 2, so the floats are written packed, 4 bytes each inside one
    /// block.
    /// </summary>
    private static readonly pb::FieldCodec<float> _repeated_clearSpeed_codec
        = pb::FieldCodec.ForFloat(34);
    private readonly pbc::RepeatedField<float> clearSpeed_ = new pbc::RepeatedField<float>();
    /// <summary>
    ///一级关卡的通关速度
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pbc::RepeatedField<float> ClearSpeed {
      get { return clearSpeed_; }
    }

    /// <summary>Field number for the "tUseTime" field.</summary>
    public const int TUseTimeFieldNumber = 5;
    private float tUseTime_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public float TUseTime {
      get { return tUseTime_; }
      set {
        tUseTime_ = value;
      }
    }

    /// <summary>Field number for the "tClearNum" field.</summary>
    public const int TClearNumFieldNumber = 6;
    private int tClearNum_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int TClearNum {
      get { return tClearNum_; }
      set {
        tClearNum_ = value;
      }
    }

    /// <summary>Field number for the "propTimes" field.</summary>
    public const int PropTimesFieldNumber = 7;
    /// <summary>
    /// Tag 58 is (7 &lt;&lt; 3) | 2, so this list is also written packed.
    /// </summary>
    private static readonly pb::FieldCodec<int> _repeated_propTimes_codec
        = pb::FieldCodec.ForInt32(58);
    private readonly pbc::RepeatedField<int> propTimes_ = new pbc::RepeatedField<int>();
    /// <summary>
    ///使用道具次数
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pbc::RepeatedField<int> PropTimes {
      get { return propTimes_; }
    }

    /// <summary>Field number for the "tPropTimes" field.</summary>
    public const int TPropTimesFieldNumber = 8;
    private int tPropTimes_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int TPropTimes {
      get { return tPropTimes_; }
      set {
        tPropTimes_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as PbAnalytcs);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Equals(PbAnalytcs other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (LastSaveDay != other.LastSaveDay) return false;
      if(!playTime_.Equals(other.playTime_)) return false;
      if (TPlayTime != other.TPlayTime) return false;
      if(!clearSpeed_.Equals(other.clearSpeed_)) return false;
      // Compares the floats bit for bit, so two NaNs with the same bits count as equal while 0.0
      // and -0.0 do not.
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(TUseTime, other.TUseTime)) return false;
      if (TClearNum != other.TClearNum) return false;
      if(!propTimes_.Equals(other.propTimes_)) return false;
      if (TPropTimes != other.TPropTimes) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      // Zero scalars are left out of the hash; zero is the proto3 default, so an unset field and a
      // zero field hash alike.
      if (LastSaveDay != 0) hash ^= LastSaveDay.GetHashCode();
      hash ^= playTime_.GetHashCode();
      if (TPlayTime != 0) hash ^= TPlayTime.GetHashCode();
      hash ^= clearSpeed_.GetHashCode();
      // Uses the same bitwise comparer as Equals, so equal messages always get equal hashes.
      if (TUseTime != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(TUseTime);
      if (TClearNum != 0) hash ^= TClearNum.GetHashCode();
      hash ^= propTimes_.GetHashCode();
      if (TPropTimes != 0) hash ^= TPropTimes.GetHashCode();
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
      // In proto3 a zero scalar is not written; a reader sees nothing and keeps its default 0, so
      // the result is the same. Tag 8 is (1 << 3) | varint.
      if (LastSaveDay != 0) {
        output.WriteRawTag(8);
        output.WriteInt32(LastSaveDay);
      }
      // An empty list writes no bytes at all, not even a tag.
      playTime_.WriteTo(ref output, _repeated_playTime_codec);
      if (TPlayTime != 0) {
        output.WriteRawTag(24);
        output.WriteInt32(TPlayTime);
      }
      clearSpeed_.WriteTo(ref output, _repeated_clearSpeed_codec);
      if (TUseTime != 0F) {
        // Tag 45 is (5 << 3) | 5, a fixed 32-bit float.
        output.WriteRawTag(45);
        output.WriteFloat(TUseTime);
      }
      if (TClearNum != 0) {
        output.WriteRawTag(48);
        output.WriteInt32(TClearNum);
      }
      propTimes_.WriteTo(ref output, _repeated_propTimes_codec);
      if (TPropTimes != 0) {
        output.WriteRawTag(64);
        output.WriteInt32(TPropTimes);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (LastSaveDay != 0) {
        // The tag takes 1 byte because field numbers below 16 fit in one varint byte. For example,
        // LastSaveDay 300 needs a 2-byte varint, giving 3 bytes. A negative value takes a 10-byte
        // varint.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(LastSaveDay);
      }
      size += playTime_.CalculateSize(_repeated_playTime_codec);
      if (TPlayTime != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(TPlayTime);
      }
      size += clearSpeed_.CalculateSize(_repeated_clearSpeed_codec);
      if (TUseTime != 0F) {
        // A float is always 4 fixed bytes plus the 1-byte tag, whatever its value.
        size += 1 + 4;
      }
      if (TClearNum != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(TClearNum);
      }
      size += propTimes_.CalculateSize(_repeated_propTimes_codec);
      if (TPropTimes != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(TPropTimes);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(PbAnalytcs other) {
      // Merging null is a no-op and leaves this message unchanged.
      if (other == null) {
        return;
      }
      // A zero in other cannot overwrite a value here, because zero cannot be told apart from
      // unset.
      if (other.LastSaveDay != 0) {
        LastSaveDay = other.LastSaveDay;
      }
      // Lists are appended, not replaced: merging [1,2] into [3] gives [3,1,2].
      playTime_.Add(other.playTime_);
      if (other.TPlayTime != 0) {
        TPlayTime = other.TPlayTime;
      }
      clearSpeed_.Add(other.clearSpeed_);
      if (other.TUseTime != 0F) {
        TUseTime = other.TUseTime;
      }
      if (other.TClearNum != 0) {
        TClearNum = other.TClearNum;
      }
      propTimes_.Add(other.propTimes_);
      if (other.TPropTimes != 0) {
        TPropTimes = other.TPropTimes;
      }
      // Combines both unknown sets, so data this type does not understand from either side is
      // kept.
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
      // ReadTag returns 0 at the end of the input, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Any tag not handled below is stored unread in _unknownFields instead of failing the
            // parse.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            // If the same scalar tag appears more than once, the last value read wins.
            LastSaveDay = input.ReadInt32();
            break;
          }
          case 18:
          // Tag 16 is field 2 as a single unpacked varint; both 18 and 16 are accepted, so either
          // encoding from a sender fills the same list.
          case 16: {
            playTime_.AddEntriesFrom(ref input, _repeated_playTime_codec);
            break;
          }
          case 24: {
            TPlayTime = input.ReadInt32();
            break;
          }
          case 34:
          // Tag 37 is (4 << 3) | 5, one unpacked float; it is read alongside the packed form 34.
          case 37: {
            clearSpeed_.AddEntriesFrom(ref input, _repeated_clearSpeed_codec);
            break;
          }
          case 45: {
            TUseTime = input.ReadFloat();
            break;
          }
          case 48: {
            TClearNum = input.ReadInt32();
            break;
          }
          case 58:
          // Tag 56 is field 7 as an unpacked varint, handled like packed 58.
          case 56: {
            propTimes_.AddEntriesFrom(ref input, _repeated_propTimes_codec);
            break;
          }
          case 64: {
            TPropTimes = input.ReadInt32();
            break;
          }
        }
      }
    }

  }

}

#endregion Designer generated code
