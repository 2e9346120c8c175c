#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Auth {

#region Messages
/// <summary>
/// A two-field message that PbOrderInfo embeds as repeated field 11; it also serializes on its own
/// through the same read and write paths.
/// </summary>
public sealed class PbOrderDict : pb::IMessage<PbOrderDict>, pb::IBufferMessage {
    /// <summary>
    /// Shared by every caller; the factory yields an empty instance that ReadRawMessage then fills
    /// through InternalMergeFrom.
    /// </summary>
    private static readonly pb::MessageParser<PbOrderDict> _parser = new pb::MessageParser<PbOrderDict>(() => new PbOrderDict());
    /// <summary>
    /// Stays null until an unrecognized tag is read or merged in, so every use below checks for
    /// null first.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pb::MessageParser<PbOrderDict> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pbr::MessageDescriptor Descriptor {
      // Index 0 is this message's position in the descriptor's message list; PbOrderInfo uses
      // index 1, so the two must keep that order.
      get { return global::Auth.PbOrderReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public PbOrderDict() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public PbOrderDict(PbOrderDict other) : this() {
      iD_ = other.iD_;
      unlock_ = other.unlock_;
      // Cloning the unknown set keeps a copy from sharing it with the source, so later merges into
      // one leave the other unchanged.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public PbOrderDict Clone() {
      // The copy constructor does the work; both scalar fields are value types, so the result
      // shares no state with this instance.
      return new PbOrderDict(this);
    }

    /// <summary>Field number for the "ID" field.</summary>
    public const int IDFieldNumber = 1;
    private int iD_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int ID {
      get { return iD_; }
      set {
        iD_ = value;
      }
    }

    /// <summary>Field number for the "Unlock" field.</summary>
    public const int UnlockFieldNumber = 2;
    private bool unlock_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool Unlock {
      get { return unlock_; }
      set {
        unlock_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override bool Equals(object other) {
      // The as cast yields null for any other type, so the typed overload returns false rather
      // than throwing.
      return Equals(other as PbOrderDict);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool Equals(PbOrderDict other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ID != other.ID) return false;
      if (Unlock != other.Unlock) return false;
      // Two null unknown sets compare equal, so messages that never saw an unknown tag match on ID
      // and Unlock alone.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override int GetHashCode() {
      int hash = 1;
      // Skipping defaults keeps the hash at 1 for an empty message; e.g. ID=7, Unlock=false gives
      // 1 ^ 7 = 6.
      if (ID != 0) hash ^= ID.GetHashCode();
      if (Unlock != false) hash ^= Unlock.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void WriteTo(pb::CodedOutputStream output) {
      // WriteRawMessage routes back into InternalWriteTo through the IBufferMessage interface.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (ID != 0) {
        // Tag 8 is field 1 shifted left three bits with wire type 0 (varint); ID=150 goes out as
        // bytes 08 96 01.
        output.WriteRawTag(8);
        output.WriteInt32(ID);
      }
      if (Unlock != false) {
        // Tag 16 is field 2 with wire type 0; only true is written, so a false Unlock adds no
        // bytes.
        output.WriteRawTag(16);
        output.WriteBool(Unlock);
      }
      if (_unknownFields != null) {
        // Unknown fields come last, after the known ones, in the order they were read.
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int CalculateSize() {
      int size = 0;
      if (ID != 0) {
        // One tag byte plus the varint length: ID=300 costs 1+2=3 bytes, while any negative ID is
        // sign-extended to 10 bytes, costing 11.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(ID);
      }
      if (Unlock != false) {
        // A bool is always one varint byte after a one-byte tag.
        size += 1 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(PbOrderDict other) {
      if (other == null) {
        return;
      }
      // A zero in other cannot clear a value already set here: this.ID=5 merged with other.ID=0
      // stays 5.
      if (other.ID != 0) {
        ID = other.ID;
      }
      if (other.Unlock != false) {
        Unlock = other.Unlock;
      }
      // Appends other's unknown fields to this message's, creating the set if this one had none.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the message, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Unrecognized tags are stored with their data rather than skipped, so rewriting the
            // message preserves them.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            // A repeated tag simply overwrites, so the last ID in the stream wins.
            ID = input.ReadInt32();
            break;
          }
          case 16: {
            Unlock = input.ReadBool();
            break;
          }
        }
      }
    }
}

/// <summary>
/// A message of ten scalar fields plus a list of PbOrderDict; its read, write, size, equality and
/// merge methods all visit fields in field-number order.
/// </summary>
public sealed class PbOrderInfo : pb::IMessage<PbOrderInfo>, pb::IBufferMessage {
    private static readonly pb::MessageParser<PbOrderInfo> _parser = new pb::MessageParser<PbOrderInfo>(() => new PbOrderInfo());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pb::MessageParser<PbOrderInfo> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pbr::MessageDescriptor Descriptor {
      // Index 1 in the same descriptor list that PbOrderDict reads at index 0.
      get { return global::Auth.PbOrderReflection.Descriptor.MessageTypes[1]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public PbOrderInfo() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public PbOrderInfo(PbOrderInfo other) : this() {
      cID_ = other.cID_;
      ifSpeical_ = other.ifSpeical_;
      inQueue_ = other.inQueue_;
      state_ = other.state_;
      oID_ = other.oID_;
      needTime_ = other.needTime_;
      vIP_ = other.vIP_;
      startTime_ = other.startTime_;
      finishTime_ = other.finishTime_;
      endTime_ = other.endTime_;
      // Cloning the list gives the copy its own RepeatedField, so adding or removing entries in
      // one does not change the other.
      orderInfoDict_ = other.orderInfoDict_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public PbOrderInfo Clone() {
      return new PbOrderInfo(this);
    }

    /// <summary>Field number for the "CID" field.</summary>
    public const int CIDFieldNumber = 1;
    private int cID_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int CID {
      get { return cID_; }
      set {
        cID_ = value;
      }
    }

    /// <summary>Field number for the "IfSpeical" field.</summary>
    public const int IfSpeicalFieldNumber = 2;
    private bool ifSpeical_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool IfSpeical {
      get { return ifSpeical_; }
      set {
        ifSpeical_ = value;
      }
    }

    /// <summary>Field number for the "InQueue" field.</summary>
    public const int InQueueFieldNumber = 3;
    private bool inQueue_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool InQueue {
      get { return inQueue_; }
      set {
        inQueue_ = value;
      }
    }

    /// <summary>Field number for the "State" field.</summary>
    public const int StateFieldNumber = 4;
    private int state_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int State {
      get { return state_; }
      set {
        state_ = value;
      }
    }

    /// <summary>Field number for the "OID" field.</summary>
    public const int OIDFieldNumber = 5;
    private int oID_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int OID {
      get { return oID_; }
      set {
        oID_ = value;
      }
    }

    /// <summary>Field number for the "NeedTime" field.</summary>
    public const int NeedTimeFieldNumber = 6;
    private float needTime_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public float NeedTime {
      get { return needTime_; }
      set {
        needTime_ = value;
      }
    }

    /// <summary>Field number for the "VIP" field.</summary>
    public const int VIPFieldNumber = 7;
    private bool vIP_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool VIP {
      get { return vIP_; }
      set {
        vIP_ = value;
      }
    }

    /// <summary>Field number for the "StartTime" field.</summary>
    public const int StartTimeFieldNumber = 8;
    private long startTime_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public long StartTime {
      get { return startTime_; }
      set {
        startTime_ = value;
      }
    }

    /// <summary>Field number for the "FinishTime" field.</summary>
    public const int FinishTimeFieldNumber = 9;
    private long finishTime_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public long FinishTime {
      get { return finishTime_; }
      set {
        finishTime_ = value;
      }
    }

    /// <summary>Field number for the "EndTime" field.</summary>
    public const int EndTimeFieldNumber = 10;
    private long endTime_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public long EndTime {
      get { return endTime_; }
      set {
        endTime_ = value;
      }
    }

    /// <summary>Field number for the "OrderInfoDict" field.</summary>
    public const int OrderInfoDictFieldNumber = 11;
    /// <summary>
    /// Tag 90 is field 11 shifted left three bits with wire type 2 (length-delimited); the codec
    /// writes and reads each entry with that tag and PbOrderDict's parser.
    /// </summary>
    private static readonly pb::FieldCodec<global::Auth.PbOrderDict> _repeated_orderInfoDict_codec
        = pb::FieldCodec.ForMessage(90, global::Auth.PbOrderDict.Parser);
    /// <summary>
    /// Readonly and exposed only through a getter, so it is never null and callers change its
    /// contents in place.
    /// </summary>
    private readonly pbc::RepeatedField<global::Auth.PbOrderDict> orderInfoDict_ = new pbc::RepeatedField<global::Auth.PbOrderDict>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public pbc::RepeatedField<global::Auth.PbOrderDict> OrderInfoDict {
      get { return orderInfoDict_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override bool Equals(object other) {
      return Equals(other as PbOrderInfo);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool Equals(PbOrderInfo other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (CID != other.CID) return false;
      if (IfSpeical != other.IfSpeical) return false;
      if (InQueue != other.InQueue) return false;
      if (State != other.State) return false;
      if (OID != other.OID) return false;
      // Compares float bits instead of values, so NaN equals a NaN with the same bits, while 0F
      // and -0F are unequal.
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(NeedTime, other.NeedTime)) return false;
      if (VIP != other.VIP) return false;
      if (StartTime != other.StartTime) return false;
      if (FinishTime != other.FinishTime) return false;
      if (EndTime != other.EndTime) return false;
      if(!orderInfoDict_.Equals(other.orderInfoDict_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override int GetHashCode() {
      int hash = 1;
      if (CID != 0) hash ^= CID.GetHashCode();
      if (IfSpeical != false) hash ^= IfSpeical.GetHashCode();
      if (InQueue != false) hash ^= InQueue.GetHashCode();
      if (State != 0) hash ^= State.GetHashCode();
      if (OID != 0) hash ^= OID.GetHashCode();
      // The != 0F test treats -0F as zero, so -0F adds nothing to the hash and, below, is neither
      // written nor merged and reads back as 0F.
      if (NeedTime != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(NeedTime);
      if (VIP != false) hash ^= VIP.GetHashCode();
      if (StartTime != 0L) hash ^= StartTime.GetHashCode();
      if (FinishTime != 0L) hash ^= FinishTime.GetHashCode();
      if (EndTime != 0L) hash ^= EndTime.GetHashCode();
      // Always folded in, since an empty list has a stable hash of its own.
      hash ^= orderInfoDict_.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      if (CID != 0) {
        output.WriteRawTag(8);
        output.WriteInt32(CID);
      }
      if (IfSpeical != false) {
        output.WriteRawTag(16);
        output.WriteBool(IfSpeical);
      }
      if (InQueue != false) {
        // Tag 24 is field 3 with wire type 0; each bool field follows the same pattern with its
        // own field number.
        output.WriteRawTag(24);
        output.WriteBool(InQueue);
      }
      if (State != 0) {
        output.WriteRawTag(32);
        output.WriteInt32(State);
      }
      if (OID != 0) {
        output.WriteRawTag(40);
        output.WriteInt32(OID);
      }
      if (NeedTime != 0F) {
        // Tag 53 is field 6 (48) plus wire type 5, a fixed 4-byte little-endian float instead of a
        // varint.
        output.WriteRawTag(53);
        output.WriteFloat(NeedTime);
      }
      if (VIP != false) {
        output.WriteRawTag(56);
        output.WriteBool(VIP);
      }
      if (StartTime != 0L) {
        // Tag 64 is field 8 with wire type 0; longs are varints, so a negative value takes 10
        // bytes.
        output.WriteRawTag(64);
        output.WriteInt64(StartTime);
      }
      if (FinishTime != 0L) {
        output.WriteRawTag(72);
        output.WriteInt64(FinishTime);
      }
      if (EndTime != 0L) {
        output.WriteRawTag(80);
        output.WriteInt64(EndTime);
      }
      // Writes each entry as tag 90, a length prefix and the entry's bytes; an empty list writes
      // nothing.
      orderInfoDict_.WriteTo(ref output, _repeated_orderInfoDict_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int CalculateSize() {
      int size = 0;
      if (CID != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(CID);
      }
      if (IfSpeical != false) {
        size += 1 + 1;
      }
      if (InQueue != false) {
        size += 1 + 1;
      }
      if (State != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(State);
      }
      if (OID != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(OID);
      }
      if (NeedTime != 0F) {
        // A float is always 4 bytes after its one-byte tag, whatever its value.
        size += 1 + 4;
      }
      if (VIP != false) {
        size += 1 + 1;
      }
      if (StartTime != 0L) {
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(StartTime);
      }
      if (FinishTime != 0L) {
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(FinishTime);
      }
      if (EndTime != 0L) {
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(EndTime);
      }
      // Sums tag, length prefix and body size for every entry, matching what WriteTo emits.
      size += orderInfoDict_.CalculateSize(_repeated_orderInfoDict_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(PbOrderInfo other) {
      if (other == null) {
        return;
      }
      if (other.CID != 0) {
        CID = other.CID;
      }
      if (other.IfSpeical != false) {
        IfSpeical = other.IfSpeical;
      }
      if (other.InQueue != false) {
        InQueue = other.InQueue;
      }
      if (other.State != 0) {
        State = other.State;
      }
      if (other.OID != 0) {
        OID = other.OID;
      }
      if (other.NeedTime != 0F) {
        NeedTime = other.NeedTime;
      }
      if (other.VIP != false) {
        VIP = other.VIP;
      }
      if (other.StartTime != 0L) {
        StartTime = other.StartTime;
      }
      if (other.FinishTime != 0L) {
        FinishTime = other.FinishTime;
      }
      if (other.EndTime != 0L) {
        EndTime = other.EndTime;
      }
      // The list is appended, not replaced: merging 3 entries into a message holding 2 leaves 5.
      orderInfoDict_.Add(other.orderInfoDict_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            CID = input.ReadInt32();
            break;
          }
          case 16: {
            IfSpeical = input.ReadBool();
            break;
          }
          case 24: {
            InQueue = input.ReadBool();
            break;
          }
          case 32: {
            State = input.ReadInt32();
            break;
          }
          case 40: {
            OID = input.ReadInt32();
            break;
          }
          case 53: {
            NeedTime = input.ReadFloat();
            break;
          }
          case 56: {
            VIP = input.ReadBool();
            break;
          }
          case 64: {
            StartTime = input.ReadInt64();
            break;
          }
          case 72: {
            FinishTime = input.ReadInt64();
            break;
          }
          case 80: {
            EndTime = input.ReadInt64();
            break;
          }
          case 90: {
            // AddEntriesFrom appends, so several tag-90 records in one stream, or repeated merges,
            // add up rather than replace each other.
            orderInfoDict_.AddEntriesFrom(ref input, _repeated_orderInfoDict_codec);
            break;
          }
        }
      }
    }
}

#endregion

}

#endregion Designer generated code
