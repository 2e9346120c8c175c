/*
 * Holds a home's state as a protobuf message and converts it to and from the binary wire format.
 * Scalar values sit in private backing fields, rooms and tags use repeated fields, and the two bag
 * collections use int-keyed maps, each with a static codec that fixes its wire tag. Writing goes
 * from WriteTo into InternalWriteTo, and parsing goes from MergeFrom(CodedInputStream) into
 * InternalMergeFrom. CalculateSize must count exactly the fields that InternalWriteTo writes. Tags
 * the parser does not recognise are kept in _unknownFields so they survive a parse-and-write round
 * trip.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Auth {

  /// <summary>数据结构：家园</summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public sealed class PbHome : pb::IMessage<PbHome>
      , pb::IBufferMessage
  {
    /// <summary>
    /// The factory gives the shared parser a fresh empty PbHome for each parse, which it then fills
    /// through the merge path.
    /// </summary>
    private static readonly pb::MessageParser<PbHome> _parser = new pb::MessageParser<PbHome>(() => new PbHome());
    /// <summary>
    /// Stays null until a parse meets an unrecognised tag, which is why every user of it checks for
    /// null or passes it to a UnknownFieldSet helper.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::MessageParser<PbHome> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Picks the message by its position, 6, in PbHomeReflection's message list, so that index
      // must match where this message sits in that file's descriptor.
      get { return global::Auth.PbHomeReflection.Descriptor.MessageTypes[6]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public PbHome() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public PbHome(PbHome other) : this() {
      // Scalars are copied by value, while the repeated and map fields below are cloned, so adding
      // to or removing from the copy's collections leaves the source's collections unchanged.
      level_ = other.level_;
      exp_ = other.exp_;
      exchangePoint_ = other.exchangePoint_;
      roomInfoArray_ = other.roomInfoArray_.Clone();
      decorateBagData_ = other.decorateBagData_.Clone();
      trimBagData_ = other.trimBagData_.Clone();
      isHomeUnlock_ = other.isHomeUnlock_;
      newTags_ = other.newTags_.Clone();
      nPCCakeNum_ = other.nPCCakeNum_;
      eatNPCCakeTime_ = other.eatNPCCakeTime_;
      cameraSize_ = other.cameraSize_;
      newCoverOldHomeExp_ = other.newCoverOldHomeExp_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public PbHome Clone() {
      return new PbHome(this);
    }

    /// <summary>Field number for the "Level" field.</summary>
    public const int LevelFieldNumber = 1;
    private int level_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int Level {
      get { return level_; }
      set {
        level_ = value;
      }
    }

    /// <summary>Field number for the "Exp" field.</summary>
    public const int ExpFieldNumber = 2;
    private int exp_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int Exp {
      get { return exp_; }
      set {
        exp_ = value;
      }
    }

    /// <summary>Field number for the "ExchangePoint" field.</summary>
    public const int ExchangePointFieldNumber = 3;
    private int exchangePoint_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int ExchangePoint {
      get { return exchangePoint_; }
      set {
        exchangePoint_ = value;
      }
    }

    /// <summary>Field number for the "RoomInfoArray" field.</summary>
    public const int RoomInfoArrayFieldNumber = 4;
    /// <summary>
    /// Tag 34 is field 4 shifted left three bits with wire type 2 (length-delimited), so each room
    /// is written as its own length-prefixed entry.
    /// </summary>
    private static readonly pb::FieldCodec<global::Auth.PbRoomInfo> _repeated_roomInfoArray_codec
        = pb::FieldCodec.ForMessage(34, global::Auth.PbRoomInfo.Parser);
    /// <summary>
    /// Read-only and exposed only through a getter, so callers change its contents but cannot
    /// replace the list; merging and parsing append to it.
    /// </summary>
    private readonly pbc::RepeatedField<global::Auth.PbRoomInfo> roomInfoArray_ = new pbc::RepeatedField<global::Auth.PbRoomInfo>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pbc::RepeatedField<global::Auth.PbRoomInfo> RoomInfoArray {
      get { return roomInfoArray_; }
    }

    /// <summary>Field number for the "DecorateBagData" field.</summary>
    public const int DecorateBagDataFieldNumber = 5;
    /// <summary>
    /// Each map entry travels as a small nested record: key with tag 8 (field 1, varint), value
    /// with tag 18 (field 2, length-delimited), and the whole entry under tag 42 (field 5,
    /// length-delimited).
    /// </summary>
    private static readonly pbc::MapField<int, global::Auth.PbDecorateItemBagInfo>.Codec _map_decorateBagData_codec
        = new pbc::MapField<int, global::Auth.PbDecorateItemBagInfo>.Codec(pb::FieldCodec.ForInt32(8), pb::FieldCodec.ForMessage(18, global::Auth.PbDecorateItemBagInfo.Parser), 42);
    private readonly pbc::MapField<int, global::Auth.PbDecorateItemBagInfo> decorateBagData_ = new pbc::MapField<int, global::Auth.PbDecorateItemBagInfo>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pbc::MapField<int, global::Auth.PbDecorateItemBagInfo> DecorateBagData {
      get { return decorateBagData_; }
    }

    /// <summary>Field number for the "TrimBagData" field.</summary>
    public const int TrimBagDataFieldNumber = 6;
    /// <summary>
    /// Same entry layout as the decorate bag, but the entries are written under tag 50, which is
    /// field 6 with wire type 2.
    /// </summary>
    private static readonly pbc::MapField<int, global::Auth.PbTrimBagInfo>.Codec _map_trimBagData_codec
        = new pbc::MapField<int, global::Auth.PbTrimBagInfo>.Codec(pb::FieldCodec.ForInt32(8), pb::FieldCodec.ForMessage(18, global::Auth.PbTrimBagInfo.Parser), 50);
    private readonly pbc::MapField<int, global::Auth.PbTrimBagInfo> trimBagData_ = new pbc::MapField<int, global::Auth.PbTrimBagInfo>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pbc::MapField<int, global::Auth.PbTrimBagInfo> TrimBagData {
      get { return trimBagData_; }
    }

    /// <summary>Field number for the "IsHomeUnlock" field.</summary>
    public const int IsHomeUnlockFieldNumber = 7;
    private bool isHomeUnlock_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool IsHomeUnlock {
      get { return isHomeUnlock_; }
      set {
        isHomeUnlock_ = value;
      }
    }

    /// <summary>Field number for the "NewTags" field.</summary>
    public const int NewTagsFieldNumber = 8;
    /// <summary>
    /// Tag 66 is field 8 with wire type 2, so the ints are written packed into one length-delimited
    /// block rather than one tag per value.
    /// </summary>
    private static readonly pb::FieldCodec<int> _repeated_newTags_codec
        = pb::FieldCodec.ForInt32(66);
    private readonly pbc::RepeatedField<int> newTags_ = new pbc::RepeatedField<int>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pbc::RepeatedField<int> NewTags {
      get { return newTags_; }
    }

    /// <summary>Field number for the "NPCCakeNum" field.</summary>
    public const int NPCCakeNumFieldNumber = 9;
    private int nPCCakeNum_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int NPCCakeNum {
      get { return nPCCakeNum_; }
      set {
        nPCCakeNum_ = value;
      }
    }

    /// <summary>Field number for the "EatNPCCakeTime" field.</summary>
    public const int EatNPCCakeTimeFieldNumber = 10;
    private long eatNPCCakeTime_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public long EatNPCCakeTime {
      get { return eatNPCCakeTime_; }
      set {
        eatNPCCakeTime_ = value;
      }
    }

    /// <summary>Field number for the "CameraSize" field.</summary>
    public const int CameraSizeFieldNumber = 11;
    private float cameraSize_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public float CameraSize {
      get { return cameraSize_; }
      set {
        cameraSize_ = value;
      }
    }

    /// <summary>Field number for the "NewCoverOldHomeExp" field.</summary>
    public const int NewCoverOldHomeExpFieldNumber = 12;
    private bool newCoverOldHomeExp_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool NewCoverOldHomeExp {
      get { return newCoverOldHomeExp_; }
      set {
        newCoverOldHomeExp_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override bool Equals(object other) {
      // A null argument or an object of another type becomes null through the cast, so this
      // returns false for it.
      return Equals(other as PbHome);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Equals(PbHome other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Fields are compared in declaration order, and the first mismatch returns false.
      if (Level != other.Level) return false;
      if (Exp != other.Exp) return false;
      if (ExchangePoint != other.ExchangePoint) return false;
      // Lists compare element by element in order, so the same rooms in a different order are not
      // equal.
      if(!roomInfoArray_.Equals(other.roomInfoArray_)) return false;
      if (!DecorateBagData.Equals(other.DecorateBagData)) return false;
      if (!TrimBagData.Equals(other.TrimBagData)) return false;
      if (IsHomeUnlock != other.IsHomeUnlock) return false;
      if(!newTags_.Equals(other.newTags_)) return false;
      if (NPCCakeNum != other.NPCCakeNum) return false;
      if (EatNPCCakeTime != other.EatNPCCakeTime) return false;
      // Compares the float's bit patterns, so two NaNs with the same bits are equal while 0.0 and
      // -0.0 are not.
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(CameraSize, other.CameraSize)) return false;
      if (NewCoverOldHomeExp != other.NewCoverOldHomeExp) return false;
      // The static object.Equals treats two null sets as equal before calling the instance Equals.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override int GetHashCode() {
      // Starts at 1 and XORs in each field; scalars at their default value are skipped, matching
      // the fields that are never written.
      int hash = 1;
      if (Level != 0) hash ^= Level.GetHashCode();
      if (Exp != 0) hash ^= Exp.GetHashCode();
      if (ExchangePoint != 0) hash ^= ExchangePoint.GetHashCode();
      hash ^= roomInfoArray_.GetHashCode();
      hash ^= DecorateBagData.GetHashCode();
      hash ^= TrimBagData.GetHashCode();
      if (IsHomeUnlock != false) hash ^= IsHomeUnlock.GetHashCode();
      hash ^= newTags_.GetHashCode();
      if (NPCCakeNum != 0) hash ^= NPCCakeNum.GetHashCode();
      if (EatNPCCakeTime != 0L) hash ^= EatNPCCakeTime.GetHashCode();
      // Uses the same bitwise comparer as Equals, so floats that compare equal also hash alike.
      if (CameraSize != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(CameraSize);
      if (NewCoverOldHomeExp != false) hash ^= NewCoverOldHomeExp.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override string ToString() {
      // Produces JSON text for diagnostics and logging, not the binary wire form.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // WriteRawMessage calls back into InternalWriteTo through the IBufferMessage interface.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // A scalar holding its default (0, false or 0F) is not written at all, and a reader then
      // leaves that field at its default. Tag 8 is field 1 with wire type 0.
      if (Level != 0) {
        output.WriteRawTag(8);
        output.WriteInt32(Level);
      }
      if (Exp != 0) {
        output.WriteRawTag(16);
        output.WriteInt32(Exp);
      }
      if (ExchangePoint != 0) {
        output.WriteRawTag(24);
        output.WriteInt32(ExchangePoint);
      }
      // Collections write one entry per element through their codecs, and an empty collection
      // writes nothing.
      roomInfoArray_.WriteTo(ref output, _repeated_roomInfoArray_codec);
      decorateBagData_.WriteTo(ref output, _map_decorateBagData_codec);
      trimBagData_.WriteTo(ref output, _map_trimBagData_codec);
      if (IsHomeUnlock != false) {
        // 56 is field 7 with wire type 0 (varint).
        output.WriteRawTag(56);
        output.WriteBool(IsHomeUnlock);
      }
      newTags_.WriteTo(ref output, _repeated_newTags_codec);
      if (NPCCakeNum != 0) {
        output.WriteRawTag(72);
        output.WriteInt32(NPCCakeNum);
      }
      if (EatNPCCakeTime != 0L) {
        output.WriteRawTag(80);
        output.WriteInt64(EatNPCCakeTime);
      }
      if (CameraSize != 0F) {
        // 93 is field 11 with wire type 5, a fixed 32-bit value, so a float always takes four
        // bytes.
        output.WriteRawTag(93);
        output.WriteFloat(CameraSize);
      }
      if (NewCoverOldHomeExp != false) {
        // 96 is field 12 with wire type 0.
        output.WriteRawTag(96);
        output.WriteBool(NewCoverOldHomeExp);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int CalculateSize() {
      // Mirrors InternalWriteTo field for field. Each present scalar costs one tag byte, since
      // fields 1 to 15 fit in one byte, plus its value. For example, Level 300 takes 1 + 2 = 3
      // bytes.
      int size = 0;
      if (Level != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Level);
      }
      if (Exp != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Exp);
      }
      if (ExchangePoint != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(ExchangePoint);
      }
      size += roomInfoArray_.CalculateSize(_repeated_roomInfoArray_codec);
      size += decorateBagData_.CalculateSize(_map_decorateBagData_codec);
      size += trimBagData_.CalculateSize(_map_trimBagData_codec);
      if (IsHomeUnlock != false) {
        // A bool takes one tag byte and one value byte.
        size += 1 + 1;
      }
      size += newTags_.CalculateSize(_repeated_newTags_codec);
      if (NPCCakeNum != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(NPCCakeNum);
      }
      if (EatNPCCakeTime != 0L) {
        // A negative int32 value counts as 10 bytes because it is sign-extended to a 64-bit
        // varint, so Exp = -1 costs 1 + 10 bytes.
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(EatNPCCakeTime);
      }
      if (CameraSize != 0F) {
        // A float takes one tag byte and a fixed four-byte value.
        size += 1 + 4;
      }
      if (NewCoverOldHomeExp != false) {
        size += 1 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(PbHome other) {
      // Merging from null leaves this message unchanged.
      if (other == null) {
        return;
      }
      // Only non-default scalars overwrite, so a merge cannot reset a value to 0 or false. With
      // this.Level = 5 and other.Level = 0, Level stays 5.
      if (other.Level != 0) {
        Level = other.Level;
      }
      if (other.Exp != 0) {
        Exp = other.Exp;
      }
      if (other.ExchangePoint != 0) {
        ExchangePoint = other.ExchangePoint;
      }
      // Rooms and tags are appended, so duplicates are kept. The maps take the other message's
      // entries into this one.
      roomInfoArray_.Add(other.roomInfoArray_);
      decorateBagData_.MergeFrom(other.decorateBagData_);
      trimBagData_.MergeFrom(other.trimBagData_);
      if (other.IsHomeUnlock != false) {
        IsHomeUnlock = other.IsHomeUnlock;
      }
      newTags_.Add(other.newTags_);
      if (other.NPCCakeNum != 0) {
        NPCCakeNum = other.NPCCakeNum;
      }
      if (other.EatNPCCakeTime != 0L) {
        EatNPCCakeTime = other.EatNPCCakeTime;
      }
      if (other.CameraSize != 0F) {
        CameraSize = other.CameraSize;
      }
      if (other.NewCoverOldHomeExp != false) {
        NewCoverOldHomeExp = other.NewCoverOldHomeExp;
      }
      // Unknown fields from both messages are combined rather than replaced.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // Values already in this instance stay unless the input overwrites them, so parsing into a
      // used instance merges rather than resets.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of input, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Tags not listed below are kept rather than dropped, so a later write reproduces
            // them.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            // If a scalar tag appears twice, the later value overwrites the earlier one.
            Level = input.ReadInt32();
            break;
          }
          case 16: {
            Exp = input.ReadInt32();
            break;
          }
          case 24: {
            ExchangePoint = input.ReadInt32();
            break;
          }
          case 34: {
            // Each tag-34 occurrence adds one room, so rooms spread over the input accumulate.
            roomInfoArray_.AddEntriesFrom(ref input, _repeated_roomInfoArray_codec);
            break;
          }
          case 42: {
            decorateBagData_.AddEntriesFrom(ref input, _map_decorateBagData_codec);
            break;
          }
          case 50: {
            trimBagData_.AddEntriesFrom(ref input, _map_trimBagData_codec);
            break;
          }
          case 56: {
            IsHomeUnlock = input.ReadBool();
            break;
          }
          case 66:
          // Both the packed form (66) and the unpacked form (64, field 8 varint) are accepted, so
          // input written either way parses.
          case 64: {
            newTags_.AddEntriesFrom(ref input, _repeated_newTags_codec);
            break;
          }
          case 72: {
            NPCCakeNum = input.ReadInt32();
            break;
          }
          case 80: {
            EatNPCCakeTime = input.ReadInt64();
            break;
          }
          case 93: {
            // Reads four fixed bytes, matching wire type 5 in tag 93.
            CameraSize = input.ReadFloat();
            break;
          }
          case 96: {
            NewCoverOldHomeExp = input.ReadBool();
            break;
          }
        }
      }
    }

  }

}

#endregion Designer generated code
