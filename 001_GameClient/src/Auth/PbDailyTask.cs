/*
 * Holds two task-state messages, PbDailyTask and PbNewbieTask, that convert to and from the
 * protobuf binary wire format through Google.Protobuf. Each class pairs a public write and read
 * entry point with private buffer methods that walk its fields in field-number order.
 * CalculateSize must predict exactly the bytes InternalWriteTo emits. Scalar bool fields are left
 * out of the output when false. Repeated and map fields go through static codecs that fix their
 * tags. Tags the reader does not recognise are kept in _unknownFields, so writing the message back
 * out keeps them.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Auth {

#region Messages
[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
public sealed partial class PbDailyTask : pb::IMessage<PbDailyTask>
    , pb::IBufferMessage
{
  /// <summary>
  /// One shared parser for every parse; the factory lambda builds a fresh empty PbDailyTask each
  /// time, which the parser then fills from the input.
  /// </summary>
  private static readonly pb::MessageParser<PbDailyTask> _parser = new pb::MessageParser<PbDailyTask>(() => new PbDailyTask());
  /// <summary>
  /// Stays null until a parse meets a tag this class does not handle. After that, Equals compares
  /// it, GetHashCode mixes it in, and both InternalWriteTo and CalculateSize include it.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public static pb::MessageParser<PbDailyTask> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public static pbr::MessageDescriptor Descriptor {
    // Takes entry 2 of the message types in PbTaskReflection.Descriptor, so that index has to
    // match this message's position there or reflection and JSON output will describe the wrong
    // fields.
    get { return global::Auth.PbTaskReflection.Descriptor.MessageTypes[2]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public PbDailyTask() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public PbDailyTask(PbDailyTask other) : this() {
    refresh_ = other.refresh_;
    open_ = other.open_;
    isGone_ = other.isGone_;
    finishReward_ = other.finishReward_;
    ids_ = other.ids_.Clone();
    stat_ = other.stat_.Clone();
    rewards_ = other.rewards_.Clone();
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public PbDailyTask Clone() {
    return new PbDailyTask(this);
  }

  /// <summary>Field number for the "refresh" field.</summary>
  public const int RefreshFieldNumber = 1;
  /// <summary>
  /// Defaults to false, and false is never written, so a reader sees a missing field and a false
  /// one the same way; the same holds for open_, isGone_ and finishReward_.
  /// </summary>
  private bool refresh_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public bool Refresh {
    get { return refresh_; }
    set {
      refresh_ = value;
    }
  }

  /// <summary>Field number for the "open" field.</summary>
  public const int OpenFieldNumber = 2;
  private bool open_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public bool Open {
    get { return open_; }
    set {
      open_ = value;
    }
  }

  /// <summary>Field number for the "isGone" field.</summary>
  public const int IsGoneFieldNumber = 3;
  private bool isGone_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public bool IsGone {
    get { return isGone_; }
    set {
      isGone_ = value;
    }
  }

  /// <summary>Field number for the "finishReward" field.</summary>
  public const int FinishRewardFieldNumber = 4;
  private bool finishReward_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public bool FinishReward {
    get { return finishReward_; }
    set {
      finishReward_ = value;
    }
  }

  /// <summary>Field number for the "ids" field.</summary>
  public const int IdsFieldNumber = 5;
  /// <summary>
  /// Tag 42 is (5 &lt;&lt; 3) | 2, field 5 in length-delimited form, so Ids is written packed: for
  /// [1, 2, 300] the output is tag 42, length 4, then varints of 1, 1 and 2 bytes, six bytes in
  /// all.
  /// </summary>
  private static readonly pb::FieldCodec<int> _repeated_ids_codec
      = pb::FieldCodec.ForInt32(42);
  /// <summary>
  /// Read-only with no setter; callers change the list in place through Add or Clear, and an empty
  /// list writes nothing.
  /// </summary>
  private readonly pbc::RepeatedField<int> ids_ = new pbc::RepeatedField<int>();
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public pbc::RepeatedField<int> Ids {
    get { return ids_; }
  }

  /// <summary>Field number for the "stat" field.</summary>
  public const int StatFieldNumber = 6;
  /// <summary>
  /// Each map entry travels as its own small message: key with tag 10 (field 1, length-delimited),
  /// value with tag 16 (field 2, varint), the entry under tag 50 = (6 &lt;&lt; 3) | 2. Example:
  /// {"a": 5} gives key bytes 10, 1, 'a' and value bytes 16, 5, a 5-byte entry, plus tag and
  /// length, 7 bytes.
  /// </summary>
  private static readonly pbc::MapField<string, long>.Codec _map_stat_codec
      = new pbc::MapField<string, long>.Codec(pb::FieldCodec.ForString(10), pb::FieldCodec.ForInt64(16), 50);
  private readonly pbc::MapField<string, long> stat_ = new pbc::MapField<string, long>();
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public pbc::MapField<string, long> Stat {
    get { return stat_; }
  }

  /// <summary>Field number for the "rewards" field.</summary>
  public const int RewardsFieldNumber = 7;
  /// <summary>
  /// Tag 58 is (7 &lt;&lt; 3) | 2, so Rewards is also packed, just like Ids.
  /// </summary>
  private static readonly pb::FieldCodec<int> _repeated_rewards_codec
      = pb::FieldCodec.ForInt32(58);
  private readonly pbc::RepeatedField<int> rewards_ = new pbc::RepeatedField<int>();
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public pbc::RepeatedField<int> Rewards {
    get { return rewards_; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public override bool Equals(object other) {
    return Equals(other as PbDailyTask);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public bool Equals(PbDailyTask other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    if (Refresh != other.Refresh) return false;
    if (Open != other.Open) return false;
    if (IsGone != other.IsGone) return false;
    if (FinishReward != other.FinishReward) return false;
    // Repeated fields count as equal only with the same elements in the same order, so [1, 2] and
    // [2, 1] differ.
    if(!ids_.Equals(other.ids_)) return false;
    if (!Stat.Equals(other.Stat)) return false;
    if(!rewards_.Equals(other.rewards_)) return false;
    // Unknown fields count too: two messages with identical known fields but different
    // unrecognised data from the wire are not equal.
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public override int GetHashCode() {
    // Bools mix in only when true, so a default message hashes from the starting value 1 combined
    // with the empty collections, keeping equal messages at equal hashes.
    int hash = 1;
    if (Refresh != false) hash ^= Refresh.GetHashCode();
    if (Open != false) hash ^= Open.GetHashCode();
    if (IsGone != false) hash ^= IsGone.GetHashCode();
    if (FinishReward != false) hash ^= FinishReward.GetHashCode();
    hash ^= ids_.GetHashCode();
    hash ^= Stat.GetHashCode();
    hash ^= rewards_.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public override string ToString() {
    // Produces the JSON text form for logs and debugging; this relies on the descriptor index
    // above being correct.
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public void WriteTo(pb::CodedOutputStream output) {
    // Hands off to the buffer path, which ends up calling InternalWriteTo below.
    output.WriteRawMessage(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
    // Tags 8, 16, 24 and 32 are fields 1 to 4 with varint wire type (n << 3 | 0). Each true value
    // costs one tag byte plus one byte for the bool.
    if (Refresh != false) {
      output.WriteRawTag(8);
      output.WriteBool(Refresh);
    }
    if (Open != false) {
      output.WriteRawTag(16);
      output.WriteBool(Open);
    }
    if (IsGone != false) {
      output.WriteRawTag(24);
      output.WriteBool(IsGone);
    }
    if (FinishReward != false) {
      output.WriteRawTag(32);
      output.WriteBool(FinishReward);
    }
    // Each collection writes nothing when empty, so an all-default PbDailyTask serialises to zero
    // bytes.
    ids_.WriteTo(ref output, _repeated_ids_codec);
    stat_.WriteTo(ref output, _map_stat_codec);
    rewards_.WriteTo(ref output, _repeated_rewards_codec);
    if (_unknownFields != null) {
      // Unknown fields go last, after every known field, with their original tags.
      _unknownFields.WriteTo(ref output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public int CalculateSize() {
    // Must add up to exactly what InternalWriteTo writes, because callers use it to size length
    // prefixes and buffers; 1 + 1 is one tag byte and one bool byte.
    int size = 0;
    if (Refresh != false) {
      size += 1 + 1;
    }
    if (Open != false) {
      size += 1 + 1;
    }
    if (IsGone != false) {
      size += 1 + 1;
    }
    if (FinishReward != false) {
      size += 1 + 1;
    }
    // Each codec counts tags, packed length prefixes and element bytes, and gives 0 for an empty
    // collection.
    size += ids_.CalculateSize(_repeated_ids_codec);
    size += stat_.CalculateSize(_map_stat_codec);
    size += rewards_.CalculateSize(_repeated_rewards_codec);
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public void MergeFrom(PbDailyTask other) {
    // Merging null does nothing.
    if (other == null) {
      return;
    }
    // Only true values are copied across, so a false in other never clears a true already here:
    // merging Refresh=false into Refresh=true leaves it true.
    if (other.Refresh != false) {
      Refresh = other.Refresh;
    }
    if (other.Open != false) {
      Open = other.Open;
    }
    if (other.IsGone != false) {
      IsGone = other.IsGone;
    }
    if (other.FinishReward != false) {
      FinishReward = other.FinishReward;
    }
    // Repeated fields are appended, not replaced: Ids [1, 2] merged with [2, 3] becomes [1, 2, 2,
    // 3].
    ids_.Add(other.ids_);
    stat_.Add(other.stat_);
    rewards_.Add(other.rewards_);
    // Unknown fields from both messages are combined into one set.
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public void MergeFrom(pb::CodedInputStream input) {
    // Reads from the stream through the buffer path into InternalMergeFrom, adding to the current
    // contents rather than resetting them first.
    input.ReadRawMessage(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
    uint tag;
    // A zero tag means the input or the current length limit has ended, which closes the loop; a
    // field seen twice is simply handled again, so for bools the last value read wins.
    while ((tag = input.ReadTag()) != 0) {
    switch(tag) {
        default:
          // Any tag not matched below, including a known field number sent with an unexpected wire
          // type, is stored raw instead of being dropped.
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
          break;
        case 8: {
          Refresh = input.ReadBool();
          break;
        }
        case 16: {
          Open = input.ReadBool();
          break;
        }
        case 24: {
          IsGone = input.ReadBool();
          break;
        }
        case 32: {
          FinishReward = input.ReadBool();
          break;
        }
        // Both 42 (packed) and 40 (one varint per element) are accepted, so Ids reads correctly
        // whichever form the sender used.
        case 42:
        case 40: {
          ids_.AddEntriesFrom(ref input, _repeated_ids_codec);
          break;
        }
        case 50: {
          // Each tag-50 occurrence carries one map entry message, decoded with the same key and
          // value codecs used for writing.
          stat_.AddEntriesFrom(ref input, _map_stat_codec);
          break;
        }
        case 58:
        // Rewards likewise accepts packed 58 and unpacked 56.
        case 56: {
          rewards_.AddEntriesFrom(ref input, _repeated_rewards_codec);
          break;
        }
      }
    }
  }
}

[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
public sealed partial class PbNewbieTask : pb::IMessage<PbNewbieTask>
    , pb::IBufferMessage
{
  /// <summary>
  /// Shared parser whose factory gives each parse a new empty PbNewbieTask.
  /// </summary>
  private static readonly pb::MessageParser<PbNewbieTask> _parser = new pb::MessageParser<PbNewbieTask>(() => new PbNewbieTask());
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public static pb::MessageParser<PbNewbieTask> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public static pbr::MessageDescriptor Descriptor {
    // Index 3 of PbTaskReflection's message types must be this message's slot, one past
    // PbDailyTask's index 2.
    get { return global::Auth.PbTaskReflection.Descriptor.MessageTypes[3]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public PbNewbieTask() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public PbNewbieTask(PbNewbieTask other) : this() {
    isNewbieTaskUnlock_ = other.isNewbieTaskUnlock_;
    isNewbieTaskEnd_ = other.isNewbieTaskEnd_;
    taskState_ = other.taskState_.Clone();
    taskComplete_ = other.taskComplete_.Clone();
    rewardGets_ = other.rewardGets_.Clone();
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public PbNewbieTask Clone() {
    return new PbNewbieTask(this);
  }

  /// <summary>Field number for the "isNewbieTaskUnlock" field.</summary>
  public const int IsNewbieTaskUnlockFieldNumber = 1;
  /// <summary>
  /// False is the default and is never written, as with isNewbieTaskEnd_.
  /// </summary>
  private bool isNewbieTaskUnlock_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public bool IsNewbieTaskUnlock {
    get { return isNewbieTaskUnlock_; }
    set {
      isNewbieTaskUnlock_ = value;
    }
  }

  /// <summary>Field number for the "isNewbieTaskEnd" field.</summary>
  public const int IsNewbieTaskEndFieldNumber = 2;
  private bool isNewbieTaskEnd_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public bool IsNewbieTaskEnd {
    get { return isNewbieTaskEnd_; }
    set {
      isNewbieTaskEnd_ = value;
    }
  }

  /// <summary>Field number for the "taskState" field.</summary>
  public const int TaskStateFieldNumber = 3;
  /// <summary>
  /// Tag 26 = (3 &lt;&lt; 3) | 2, so TaskState is written packed under field 3.
  /// </summary>
  private static readonly pb::FieldCodec<int> _repeated_taskState_codec
      = pb::FieldCodec.ForInt32(26);
  private readonly pbc::RepeatedField<int> taskState_ = new pbc::RepeatedField<int>();
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public pbc::RepeatedField<int> TaskState {
    get { return taskState_; }
  }

  /// <summary>Field number for the "taskComplete" field.</summary>
  public const int TaskCompleteFieldNumber = 4;
  /// <summary>
  /// Tag 34 = (4 &lt;&lt; 3) | 2, packed TaskComplete under field 4.
  /// </summary>
  private static readonly pb::FieldCodec<int> _repeated_taskComplete_codec
      = pb::FieldCodec.ForInt32(34);
  private readonly pbc::RepeatedField<int> taskComplete_ = new pbc::RepeatedField<int>();
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public pbc::RepeatedField<int> TaskComplete {
    get { return taskComplete_; }
  }

  /// <summary>Field number for the "rewardGets" field.</summary>
  public const int RewardGetsFieldNumber = 5;
  /// <summary>
  /// Tag 42 = (5 &lt;&lt; 3) | 2: RewardGets is a packed list of bools, one byte per element, so
  /// [true, false, true] takes tag, length 3 and three bytes.
  /// </summary>
  private static readonly pb::FieldCodec<bool> _repeated_rewardGets_codec
      = pb::FieldCodec.ForBool(42);
  private readonly pbc::RepeatedField<bool> rewardGets_ = new pbc::RepeatedField<bool>();
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public pbc::RepeatedField<bool> RewardGets {
    get { return rewardGets_; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public override bool Equals(object other) {
    return Equals(other as PbNewbieTask);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public bool Equals(PbNewbieTask other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    if (IsNewbieTaskUnlock != other.IsNewbieTaskUnlock) return false;
    if (IsNewbieTaskEnd != other.IsNewbieTaskEnd) return false;
    if(!taskState_.Equals(other.taskState_)) return false;
    if(!taskComplete_.Equals(other.taskComplete_)) return false;
    if(!rewardGets_.Equals(other.rewardGets_)) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public override int GetHashCode() {
    // False flags are left out of the hash, so a default message and a freshly parsed empty one
    // hash the same.
    int hash = 1;
    if (IsNewbieTaskUnlock != false) hash ^= IsNewbieTaskUnlock.GetHashCode();
    if (IsNewbieTaskEnd != false) hash ^= IsNewbieTaskEnd.GetHashCode();
    hash ^= taskState_.GetHashCode();
    hash ^= taskComplete_.GetHashCode();
    hash ^= rewardGets_.GetHashCode();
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
    // Tags 8 and 16 are fields 1 and 2 as varints; both are written only when true.
    if (IsNewbieTaskUnlock != false) {
      output.WriteRawTag(8);
      output.WriteBool(IsNewbieTaskUnlock);
    }
    if (IsNewbieTaskEnd != false) {
      output.WriteRawTag(16);
      output.WriteBool(IsNewbieTaskEnd);
    }
    // The lists come after the flags in field-number order, and an empty list writes nothing.
    taskState_.WriteTo(ref output, _repeated_taskState_codec);
    taskComplete_.WriteTo(ref output, _repeated_taskComplete_codec);
    rewardGets_.WriteTo(ref output, _repeated_rewardGets_codec);
    if (_unknownFields != null) {
      _unknownFields.WriteTo(ref output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public int CalculateSize() {
    // Must match InternalWriteTo; each true flag adds two bytes, tag plus value.
    int size = 0;
    if (IsNewbieTaskUnlock != false) {
      size += 1 + 1;
    }
    if (IsNewbieTaskEnd != false) {
      size += 1 + 1;
    }
    size += taskState_.CalculateSize(_repeated_taskState_codec);
    size += taskComplete_.CalculateSize(_repeated_taskComplete_codec);
    size += rewardGets_.CalculateSize(_repeated_rewardGets_codec);
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public void MergeFrom(PbNewbieTask other) {
    // Null other is ignored. True flags are copied and false ones never clear, and each list is
    // appended to, so merging TaskState [1] into [4] gives [4, 1].
    if (other == null) {
      return;
    }
    if (other.IsNewbieTaskUnlock != false) {
      IsNewbieTaskUnlock = other.IsNewbieTaskUnlock;
    }
    if (other.IsNewbieTaskEnd != false) {
      IsNewbieTaskEnd = other.IsNewbieTaskEnd;
    }
    taskState_.Add(other.taskState_);
    taskComplete_.Add(other.taskComplete_);
    rewardGets_.Add(other.rewardGets_);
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
    // Reads tags until zero; fields come in any order and repeats are processed again.
    while ((tag = input.ReadTag()) != 0) {
    switch(tag) {
        default:
          // Unrecognised tags are kept so that writing the message out again carries them along.
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
          break;
        case 8: {
          IsNewbieTaskUnlock = input.ReadBool();
          break;
        }
        case 16: {
          IsNewbieTaskEnd = input.ReadBool();
          break;
        }
        // Every list accepts its packed tag (26, 34, 42) and its unpacked tag (24, 32, 40), so
        // either encoding from the sender parses to the same list.
        case 26:
        case 24: {
          taskState_.AddEntriesFrom(ref input, _repeated_taskState_codec);
          break;
        }
        case 34:
        case 32: {
          taskComplete_.AddEntriesFrom(ref input, _repeated_taskComplete_codec);
          break;
        }
        case 42:
        case 40: {
          rewardGets_.AddEntriesFrom(ref input, _repeated_rewardGets_codec);
          break;
        }
      }
    }
  }
}

#endregion

}

#endregion Designer generated code
