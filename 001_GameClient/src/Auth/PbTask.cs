/*
 * Defines the top-level task snapshot PbTask and one of its parts, PbHomeCircular, as protobuf
 * messages built on Google.Protobuf. PbTask carries three numbers and flags, a map of daily
 * states, and five optional nested messages, one of them PbDailyTask and another PbNewbieTask,
 * which are written as length-prefixed sub-messages. When parsing or merging PbTask, a nested
 * message is created on first sight and then merged into, never replaced. Serialisation runs in
 * field-number order and skips default scalars, empty collections and null sub-messages, and
 * CalculateSize mirrors that rule for every field. Unrecognised tags are kept and written back
 * out.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Auth {
  #region Messages

  /// <summary>
  /// 基建回收任务
  /// </summary>
  public sealed partial class PbHomeCircular : pb::IMessage<PbHomeCircular>, pb::IBufferMessage {
    /// <summary>
    /// Shared parser; the factory goes through the public constructor, so OnConstruction runs for
    /// each parsed PbHomeCircular.
    /// </summary>
    private static readonly pb::MessageParser<PbHomeCircular> _parser = new pb::MessageParser<PbHomeCircular>(() => new PbHomeCircular());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::MessageParser<PbHomeCircular> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Index 4 of the message types in PbTaskReflection's descriptor has to be this message.
      get { return global::Auth.PbTaskReflection.Descriptor.MessageTypes[4]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public PbHomeCircular() {
      // Calls the partial hook; if no other part of this partial class gives it a body, the call
      // does nothing.
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public PbHomeCircular(PbHomeCircular other) : this() {
      hID_ = other.hID_.Clone();
      hStat_ = other.hStat_.Clone();
      hRewards_ = other.hRewards_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public PbHomeCircular Clone() {
      return new PbHomeCircular(this);
    }

    /// <summary>Field number for the "HID" field.</summary>
    public const int HIDFieldNumber = 1;
    /// <summary>
    /// Tag 10 = (1 &lt;&lt; 3) | 2: HID is written packed as field 1.
    /// </summary>
    private static readonly pb::FieldCodec<int> _repeated_hID_codec
        = pb::FieldCodec.ForInt32(10);
    private readonly pbc::RepeatedField<int> hID_ = new pbc::RepeatedField<int>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pbc::RepeatedField<int> HID {
      get { return hID_; }
    }

    /// <summary>Field number for the "HStat" field.</summary>
    public const int HStatFieldNumber = 2;
    /// <summary>
    /// Map entries go under tag 18 = (2 &lt;&lt; 3) | 2, with key tag 10 and value tag 16 inside
    /// each entry. For {"x": 1} that is a 5-byte entry and 7 bytes on the wire.
    /// </summary>
    private static readonly pbc::MapField<string, long>.Codec _map_hStat_codec
        = new pbc::MapField<string, long>.Codec(pb::FieldCodec.ForString(10), pb::FieldCodec.ForInt64(16), 18);
    private readonly pbc::MapField<string, long> hStat_ = new pbc::MapField<string, long>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pbc::MapField<string, long> HStat {
      get { return hStat_; }
    }

    /// <summary>Field number for the "HRewards" field.</summary>
    public const int HRewardsFieldNumber = 3;
    /// <summary>
    /// Tag 26 = (3 &lt;&lt; 3) | 2: HRewards is packed as field 3.
    /// </summary>
    private static readonly pb::FieldCodec<int> _repeated_hRewards_codec
        = pb::FieldCodec.ForInt32(26);
    private readonly pbc::RepeatedField<int> hRewards_ = new pbc::RepeatedField<int>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pbc::RepeatedField<int> HRewards {
      get { return hRewards_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as PbHomeCircular);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Equals(PbHomeCircular other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if(!hID_.Equals(other.hID_)) return false;
      if (!HStat.Equals(other.HStat)) return false;
      if(!hRewards_.Equals(other.hRewards_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override int GetHashCode() {
      // Every collection is mixed in whether or not it is empty, and unknown fields only once they
      // exist.
      int hash = 1;
      hash ^= hID_.GetHashCode();
      hash ^= HStat.GetHashCode();
      hash ^= hRewards_.GetHashCode();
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
      // Only collections are written here, so a PbHomeCircular with everything empty gives zero
      // bytes, and a parent holding it writes just a tag and length 0.
      hID_.WriteTo(ref output, _repeated_hID_codec);
      hStat_.WriteTo(ref output, _map_hStat_codec);
      hRewards_.WriteTo(ref output, _repeated_hRewards_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int CalculateSize() {
      // Adds up the same three codec sizes InternalWriteTo uses, plus unknown fields, so the two
      // always agree.
      int size = 0;
      size += hID_.CalculateSize(_repeated_hID_codec);
      size += hStat_.CalculateSize(_map_hStat_codec);
      size += hRewards_.CalculateSize(_repeated_hRewards_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(PbHomeCircular other) {
      // Null is ignored; lists are appended and map entries from other are added to this map.
      if (other == null) {
        return;
      }
      hID_.Add(other.hID_);
      hStat_.Add(other.hStat_);
      hRewards_.Add(other.hRewards_);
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
      // Reads until tag 0 at the end of input or at the enclosing length limit.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          // HID accepts packed 10 and unpacked 8.
          case 10:
          case 8: {
            hID_.AddEntriesFrom(ref input, _repeated_hID_codec);
            break;
          }
          // Each tag-18 occurrence supplies one HStat entry.
          case 18: {
            hStat_.AddEntriesFrom(ref input, _map_hStat_codec);
            break;
          }
          // HRewards accepts packed 26 and unpacked 24.
          case 26:
          case 24: {
            hRewards_.AddEntriesFrom(ref input, _repeated_hRewards_codec);
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// 任务数据
  /// </summary>
  public sealed partial class PbTask : pb::IMessage<PbTask>, pb::IBufferMessage {
    /// <summary>
    /// Shared parser; each parse starts from a new PbTask whose sub-messages are all null.
    /// </summary>
    private static readonly pb::MessageParser<PbTask> _parser = new pb::MessageParser<PbTask>(() => new PbTask());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::MessageParser<PbTask> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Index 5 of PbTaskReflection's message types must be PbTask, after PbHomeCircular at 4.
      get { return global::Auth.PbTaskReflection.Descriptor.MessageTypes[5]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public PbTask() {
      // Runs the partial construction hook; it has no effect unless another part of the class
      // implements it.
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public PbTask(PbTask other) : this() {
      activityPoint_ = other.activityPoint_;
      dailyIndex_ = other.dailyIndex_;
      initial_ = other.initial_;
      normal_ = other.normal_ != null ? other.normal_.Clone() : null;
      circular_ = other.circular_ != null ? other.circular_.Clone() : null;
      daily_ = other.daily_ != null ? other.daily_.Clone() : null;
      dailyState_ = other.dailyState_.Clone();
      newbieTask_ = other.newbieTask_ != null ? other.newbieTask_.Clone() : null;
      homeCircular_ = other.homeCircular_ != null ? other.homeCircular_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public PbTask Clone() {
      return new PbTask(this);
    }

    /// <summary>Field number for the "ActivityPoint" field.</summary>
    public const int ActivityPointFieldNumber = 1;
    /// <summary>
    /// Int32, not written when 0. Negative values are still varint-encoded and take ten bytes.
    /// </summary>
    private int activityPoint_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int ActivityPoint {
      get { return activityPoint_; }
      set {
        activityPoint_ = value;
      }
    }

    /// <summary>Field number for the "DailyIndex" field.</summary>
    public const int DailyIndexFieldNumber = 2;
    private int dailyIndex_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int DailyIndex {
      get { return dailyIndex_; }
      set {
        dailyIndex_ = value;
      }
    }

    /// <summary>Field number for the "Initial" field.</summary>
    public const int InitialFieldNumber = 3;
    /// <summary>
    /// Bool field 3, written only when true.
    /// </summary>
    private bool initial_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Initial {
      get { return initial_; }
      set {
        initial_ = value;
      }
    }

    /// <summary>Field number for the "Normal" field.</summary>
    public const int NormalFieldNumber = 4;
    /// <summary>
    /// Null means the field is absent: nothing is written and Equals treats it as different from an
    /// empty PbNormalTask.
    /// </summary>
    private global::Auth.PbNormalTask normal_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public global::Auth.PbNormalTask Normal {
      get { return normal_; }
      set {
        normal_ = value;
      }
    }

    /// <summary>Field number for the "Circular" field.</summary>
    public const int CircularFieldNumber = 5;
    private global::Auth.PbCircular circular_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public global::Auth.PbCircular Circular {
      get { return circular_; }
      set {
        circular_ = value;
      }
    }

    /// <summary>Field number for the "Daily" field.</summary>
    public const int DailyFieldNumber = 6;
    /// <summary>
    /// Holds a PbDailyTask sub-message; the setter stores the reference as given, with no copy.
    /// </summary>
    private global::Auth.PbDailyTask daily_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public global::Auth.PbDailyTask Daily {
      get { return daily_; }
      set {
        daily_ = value;
      }
    }

    /// <summary>Field number for the "DailyState" field.</summary>
    public const int DailyStateFieldNumber = 7;
    /// <summary>
    /// Map entries under tag 58 = (7 &lt;&lt; 3) | 2, key tag 8 (int32 varint), value tag 16
    /// (bool). Example: {3: true} becomes entry bytes 8, 3, 16, 1 behind 58 and length 4, 6 bytes
    /// total.
    /// </summary>
    private static readonly pbc::MapField<int, bool>.Codec _map_dailyState_codec
        = new pbc::MapField<int, bool>.Codec(pb::FieldCodec.ForInt32(8), pb::FieldCodec.ForBool(16), 58);
    private readonly pbc::MapField<int, bool> dailyState_ = new pbc::MapField<int, bool>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pbc::MapField<int, bool> DailyState {
      get { return dailyState_; }
    }

    /// <summary>Field number for the "NewbieTask" field.</summary>
    public const int NewbieTaskFieldNumber = 8;
    /// <summary>
    /// PbNewbieTask sub-message at field 8; null when absent.
    /// </summary>
    private global::Auth.PbNewbieTask newbieTask_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public global::Auth.PbNewbieTask NewbieTask {
      get { return newbieTask_; }
      set {
        newbieTask_ = value;
      }
    }

    /// <summary>Field number for the "HomeCircular" field.</summary>
    public const int HomeCircularFieldNumber = 9;
    /// <summary>
    /// PbHomeCircular sub-message at field 9; null when absent.
    /// </summary>
    private global::Auth.PbHomeCircular homeCircular_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public global::Auth.PbHomeCircular HomeCircular {
      get { return homeCircular_; }
      set {
        homeCircular_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as PbTask);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Equals(PbTask other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ActivityPoint != other.ActivityPoint) return false;
      if (DailyIndex != other.DailyIndex) return false;
      if (Initial != other.Initial) return false;
      if (!object.Equals(Normal, other.Normal)) return false;
      if (!object.Equals(Circular, other.Circular)) return false;
      if (!object.Equals(Daily, other.Daily)) return false;
      if (!DailyState.Equals(other.DailyState)) return false;
      if (!object.Equals(NewbieTask, other.NewbieTask)) return false;
      if (!object.Equals(HomeCircular, other.HomeCircular)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override int GetHashCode() {
      // Zero numbers, a false flag and null sub-messages are skipped. The map is always mixed in
      // and each present sub-message adds its own recursive hash.
      int hash = 1;
      if (ActivityPoint != 0) hash ^= ActivityPoint.GetHashCode();
      if (DailyIndex != 0) hash ^= DailyIndex.GetHashCode();
      if (Initial != false) hash ^= Initial.GetHashCode();
      if (normal_ != null) hash ^= Normal.GetHashCode();
      if (circular_ != null) hash ^= Circular.GetHashCode();
      if (daily_ != null) hash ^= Daily.GetHashCode();
      hash ^= DailyState.GetHashCode();
      if (newbieTask_ != null) hash ^= NewbieTask.GetHashCode();
      if (homeCircular_ != null) hash ^= HomeCircular.GetHashCode();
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
      // Tags 8, 16 and 24 are fields 1 to 3 as varints, written only when non-default.
      if (ActivityPoint != 0) {
        output.WriteRawTag(8);
        output.WriteInt32(ActivityPoint);
      }
      if (DailyIndex != 0) {
        output.WriteRawTag(16);
        output.WriteInt32(DailyIndex);
      }
      if (Initial != false) {
        output.WriteRawTag(24);
        output.WriteBool(Initial);
      }
      // Sub-message tags 34, 42, 50, 66 and 74 are fields 4, 5, 6, 8 and 9 with wire type 2. A
      // present sub-message is written even when empty: an all-default Daily becomes tag 50 and
      // length 0, two bytes.
      if (normal_ != null) {
        output.WriteRawTag(34);
        output.WriteMessage(Normal);
      }
      if (circular_ != null) {
        output.WriteRawTag(42);
        output.WriteMessage(Circular);
      }
      if (daily_ != null) {
        output.WriteRawTag(50);
        output.WriteMessage(Daily);
      }
      // The map sits between fields 6 and 8 so field-number order holds, and it writes nothing
      // when empty.
      dailyState_.WriteTo(ref output, _map_dailyState_codec);
      if (newbieTask_ != null) {
        output.WriteRawTag(66);
        output.WriteMessage(NewbieTask);
      }
      if (homeCircular_ != null) {
        output.WriteRawTag(74);
        output.WriteMessage(HomeCircular);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int CalculateSize() {
      // Must match InternalWriteTo field for field, since a parent holding PbTask uses this number
      // as its length prefix.
      int size = 0;
      if (ActivityPoint != 0) {
        // One tag byte plus the varint length of the value: ActivityPoint 300 encodes in 2 bytes,
        // so it adds 3.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(ActivityPoint);
      }
      if (DailyIndex != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(DailyIndex);
      }
      if (Initial != false) {
        size += 1 + 1;
      }
      if (normal_ != null) {
        // ComputeMessageSize counts the nested message's bytes plus its length varint, so an empty
        // PbDailyTask as Daily adds 1 + 1 = 2.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Normal);
      }
      if (circular_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Circular);
      }
      if (daily_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Daily);
      }
      size += dailyState_.CalculateSize(_map_dailyState_codec);
      if (newbieTask_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(NewbieTask);
      }
      if (homeCircular_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(HomeCircular);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(PbTask other) {
      // Null is ignored, and non-default scalars overwrite while zero and false never clear
      // existing values.
      if (other == null) {
        return;
      }
      if (other.ActivityPoint != 0) {
        ActivityPoint = other.ActivityPoint;
      }
      if (other.DailyIndex != 0) {
        DailyIndex = other.DailyIndex;
      }
      if (other.Initial != false) {
        Initial = other.Initial;
      }
      // Present sub-messages are merged recursively, with an empty one created first if this side
      // has none. Existing nested data is combined with other's, not thrown away, and this message
      // never takes a reference to other's sub-message object.
      if (other.normal_ != null) {
        if (normal_ == null) {
          Normal = new global::Auth.PbNormalTask();
        }
        Normal.MergeFrom(other.Normal);
      }
      if (other.circular_ != null) {
        if (circular_ == null) {
          Circular = new global::Auth.PbCircular();
        }
        Circular.MergeFrom(other.Circular);
      }
      if (other.daily_ != null) {
        if (daily_ == null) {
          Daily = new global::Auth.PbDailyTask();
        }
        Daily.MergeFrom(other.Daily);
      }
      // DailyState entries from other are added to this map.
      dailyState_.Add(other.dailyState_);
      if (other.newbieTask_ != null) {
        if (newbieTask_ == null) {
          NewbieTask = new global::Auth.PbNewbieTask();
        }
        NewbieTask.MergeFrom(other.NewbieTask);
      }
      if (other.homeCircular_ != null) {
        if (homeCircular_ == null) {
          HomeCircular = new global::Auth.PbHomeCircular();
        }
        HomeCircular.MergeFrom(other.HomeCircular);
      }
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
      // Reads tags until zero; unknown ones go to _unknownFields.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            ActivityPoint = input.ReadInt32();
            break;
          }
          case 16: {
            DailyIndex = input.ReadInt32();
            break;
          }
          case 24: {
            Initial = input.ReadBool();
            break;
          }
          // A repeated tag-34 occurrence is read into the existing Normal, so several occurrences
          // merge into one sub-message rather than the last one replacing it; the other
          // sub-message tags below do the same.
          case 34: {
            if (normal_ == null) {
              Normal = new global::Auth.PbNormalTask();
            }
            input.ReadMessage(Normal);
            break;
          }
          case 42: {
            if (circular_ == null) {
              Circular = new global::Auth.PbCircular();
            }
            input.ReadMessage(Circular);
            break;
          }
          case 50: {
            if (daily_ == null) {
              Daily = new global::Auth.PbDailyTask();
            }
            input.ReadMessage(Daily);
            break;
          }
          // Each tag-58 occurrence decodes one DailyState entry with the same int32 key and bool
          // value codecs used for writing.
          case 58: {
            dailyState_.AddEntriesFrom(ref input, _map_dailyState_codec);
            break;
          }
          case 66: {
            if (newbieTask_ == null) {
              NewbieTask = new global::Auth.PbNewbieTask();
            }
            input.ReadMessage(NewbieTask);
            break;
          }
          case 74: {
            if (homeCircular_ == null) {
              HomeCircular = new global::Auth.PbHomeCircular();
            }
            input.ReadMessage(HomeCircular);
            break;
          }
        }
      }
    }

  }

  #endregion

}

#endregion Designer generated code
