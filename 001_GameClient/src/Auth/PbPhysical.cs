/*
 * Holds one protobuf message of thirteen numbered fields: five bools, five 32-bit ints, two 64-bit
 * ints and one repeated int list. It converts that message to and from the protobuf binary wire
 * format, and it also supports copying, merging, equality and hashing. Writing goes from WriteTo
 * into the stream, which calls back into InternalWriteTo, and CalculateSize must predict exactly
 * the bytes that path emits. Reading goes from Parser or MergeFrom(CodedInputStream) into
 * InternalMergeFrom, which assigns fields tag by tag. Tags the code does not recognize are parked
 * in _unknownFields, so they survive a read followed by a write.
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
/// The IBufferMessage interface supplies the ref-context InternalWriteTo and InternalMergeFrom
/// methods below. Those are where the actual encoding and decoding happen. The public stream-based
/// methods only hand off to them.
/// </summary>
[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
[global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
public sealed class PbPhysical : pb::IMessage<PbPhysical>, pb::IBufferMessage {
  /// <summary>
  /// A single parser is shared by all callers. Its factory builds a new empty instance for every
  /// parse, so parsed messages never share field state.
  /// </summary>
  private static readonly pb::MessageParser<PbPhysical> _parser = new pb::MessageParser<PbPhysical>(() => new PbPhysical());
  /// <summary>
  /// This stays null until an unrecognized tag is read or merged in. Equality, hashing, size and
  /// writing all treat null as "no extra fields".
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public static pb::MessageParser<PbPhysical> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public static pbr::MessageDescriptor Descriptor {
    // Returns the first message type registered in the file descriptor that PbPhysicalReflection
    // exposes, so this index must match this message's position in that file.
    get { return global::Auth.PbPhysicalReflection.Descriptor.MessageTypes[0]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public PbPhysical() {
  }

  /// <summary>
  /// Scalar fields are copied by value. The repeated list gets its own clone and the unknown fields
  /// are cloned too, so later edits to the copy's CardValue do not reach the original.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public PbPhysical(PbPhysical other) : this() {
    free_ = other.free_;
    card_ = other.card_;
    notEnough_ = other.notEnough_;
    buyPremiumNum_ = other.buyPremiumNum_;
    getCard_ = other.getCard_;
    received_ = other.received_;
    nextAdsTime_ = other.nextAdsTime_;
    getAds_ = other.getAds_;
    lastCardTime_ = other.lastCardTime_;
    cardValue_ = other.cardValue_.Clone();
    todayBuyPremiumNum_ = other.todayBuyPremiumNum_;
    buyNormalNum_ = other.buyNormalNum_;
    isFirstAdGotToday_ = other.isFirstAdGotToday_;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public PbPhysical Clone() {
    // Produces an independent copy through the copy constructor above.
    return new PbPhysical(this);
  }

  /// <summary>Field number for the "Free" field.</summary>
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public const int FreeFieldNumber = 1;
  /// <summary>
  /// The default is false, and false is never written to the wire. After a round trip, a field set
  /// to false looks the same as one never set.
  /// </summary>
  private bool free_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool Free {
    get { return free_; }
    set {
      free_ = value;
    }
  }

  /// <summary>Field number for the "Card" field.</summary>
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public const int CardFieldNumber = 2;
  private bool card_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool Card {
    get { return card_; }
    set {
      card_ = value;
    }
  }

  /// <summary>Field number for the "NotEnough" field.</summary>
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public const int NotEnoughFieldNumber = 3;
  /// <summary>
  /// This is carried as an int32 varint under tag 24. Zero is the default, so zero is left out of
  /// the output entirely.
  /// </summary>
  private int notEnough_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public int NotEnough {
    get { return notEnough_; }
    set {
      notEnough_ = value;
    }
  }

  /// <summary>Field number for the "BuyPremiumNum" field.</summary>
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public const int BuyPremiumNumFieldNumber = 4;
  private int buyPremiumNum_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public int BuyPremiumNum {
    get { return buyPremiumNum_; }
    set {
      buyPremiumNum_ = value;
    }
  }

  /// <summary>Field number for the "GetCard" field.</summary>
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public const int GetCardFieldNumber = 5;
  private bool getCard_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool GetCard {
    get { return getCard_; }
    set {
      getCard_ = value;
    }
  }

  /// <summary>Field number for the "Received" field.</summary>
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public const int ReceivedFieldNumber = 6;
  private bool received_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool Received {
    get { return received_; }
    set {
      received_ = value;
    }
  }

  /// <summary>Field number for the "NextAdsTime" field.</summary>
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public const int NextAdsTimeFieldNumber = 7;
  /// <summary>
  /// This is carried as an int64 varint under tag 56. It is skipped on write when it is 0.
  /// </summary>
  private long nextAdsTime_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public long NextAdsTime {
    get { return nextAdsTime_; }
    set {
      nextAdsTime_ = value;
    }
  }

  /// <summary>Field number for the "GetAds" field.</summary>
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public const int GetAdsFieldNumber = 8;
  private bool getAds_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool GetAds {
    get { return getAds_; }
    set {
      getAds_ = value;
    }
  }

  /// <summary>Field number for the "LastCardTime" field.</summary>
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public const int LastCardTimeFieldNumber = 9;
  private long lastCardTime_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public long LastCardTime {
    get { return lastCardTime_; }
    set {
      lastCardTime_ = value;
    }
  }

  /// <summary>Field number for the "CardValue" field.</summary>
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public const int CardValueFieldNumber = 10;
  /// <summary>
  /// The tag 82 is (10 &lt;&lt; 3) | 2, meaning field 10 with a length-delimited wire type. This
  /// codec therefore writes CardValue as one packed block rather than one tag per element.
  /// </summary>
  private static readonly pb::FieldCodec<int> _repeated_cardValue_codec
      = pb::FieldCodec.ForInt32(82);
  /// <summary>
  /// This field is readonly and never null. Callers change the list in place through CardValue,
  /// which is why the property has no setter.
  /// </summary>
  private readonly pbc::RepeatedField<int> cardValue_ = new pbc::RepeatedField<int>();
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public pbc::RepeatedField<int> CardValue {
    get { return cardValue_; }
  }

  /// <summary>Field number for the "TodayBuyPremiumNum" field.</summary>
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public const int TodayBuyPremiumNumFieldNumber = 11;
  private int todayBuyPremiumNum_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public int TodayBuyPremiumNum {
    get { return todayBuyPremiumNum_; }
    set {
      todayBuyPremiumNum_ = value;
    }
  }

  /// <summary>Field number for the "BuyNormalNum" field.</summary>
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public const int BuyNormalNumFieldNumber = 12;
  private int buyNormalNum_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public int BuyNormalNum {
    get { return buyNormalNum_; }
    set {
      buyNormalNum_ = value;
    }
  }

  /// <summary>Field number for the "IsFirstAdGotToday" field.</summary>
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public const int IsFirstAdGotTodayFieldNumber = 13;
  /// <summary>
  /// Although it sits beside the bool fields, this one is stored and encoded as int32 under tag
  /// 104, so any integer value round-trips.
  /// </summary>
  private int isFirstAdGotToday_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public int IsFirstAdGotToday {
    get { return isFirstAdGotToday_; }
    set {
      isFirstAdGotToday_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override bool Equals(object other) {
    // Anything that is not a PbPhysical becomes null through the as-cast, and the typed overload
    // then returns false.
    return Equals(other as PbPhysical);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public bool Equals(PbPhysical other) {
    // A null argument never equals an existing instance.
    if (ReferenceEquals(other, null)) {
      return false;
    }
    // Comparing an instance with itself short-circuits before any field is checked.
    if (ReferenceEquals(other, this)) {
      return true;
    }
    if (Free != other.Free) return false;
    if (Card != other.Card) return false;
    if (NotEnough != other.NotEnough) return false;
    if (BuyPremiumNum != other.BuyPremiumNum) return false;
    if (GetCard != other.GetCard) return false;
    if (Received != other.Received) return false;
    if (NextAdsTime != other.NextAdsTime) return false;
    if (GetAds != other.GetAds) return false;
    if (LastCardTime != other.LastCardTime) return false;
    // The repeated list is equal only when both lists have the same length and the same elements
    // in the same order.
    if(!cardValue_.Equals(other.cardValue_)) return false;
    if (TodayBuyPremiumNum != other.TodayBuyPremiumNum) return false;
    if (BuyNormalNum != other.BuyNormalNum) return false;
    if (IsFirstAdGotToday != other.IsFirstAdGotToday) return false;
    // Unknown fields take part in equality, so two messages with the same known fields but
    // different unrecognized data are not equal. The static Equals treats two nulls as equal.
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override int GetHashCode() {
    // Fields still at their default are skipped. Each other field's hash is XORed into a seed of
    // 1, so equal messages produce equal hashes.
    int hash = 1;
    if (Free != false) hash ^= Free.GetHashCode();
    if (Card != false) hash ^= Card.GetHashCode();
    if (NotEnough != 0) hash ^= NotEnough.GetHashCode();
    if (BuyPremiumNum != 0) hash ^= BuyPremiumNum.GetHashCode();
    if (GetCard != false) hash ^= GetCard.GetHashCode();
    if (Received != false) hash ^= Received.GetHashCode();
    if (NextAdsTime != 0L) hash ^= NextAdsTime.GetHashCode();
    if (GetAds != false) hash ^= GetAds.GetHashCode();
    if (LastCardTime != 0L) hash ^= LastCardTime.GetHashCode();
    // The list hash is always mixed in, even when the list is empty, because the list object
    // always exists.
    hash ^= cardValue_.GetHashCode();
    if (TodayBuyPremiumNum != 0) hash ^= TodayBuyPremiumNum.GetHashCode();
    if (BuyNormalNum != 0) hash ^= BuyNormalNum.GetHashCode();
    if (IsFirstAdGotToday != 0) hash ^= IsFirstAdGotToday.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public override string ToString() {
    // Renders the message as diagnostic JSON for logging and debugging, not as the binary form.
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void WriteTo(pb::CodedOutputStream output) {
    // The stream drives the write through the InternalWriteTo implementation that follows.
    output.WriteRawMessage(this);
  }
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
    // Each tag is (field number << 3) | wire type. Here 8 = (1 << 3) | 0, a varint for field 1.
    // All of this message's tags are below 128, so each one takes a single byte.
    if (Free != false) {
      output.WriteRawTag(8);
      output.WriteBool(Free);
    }
    if (Card != false) {
      output.WriteRawTag(16);
      output.WriteBool(Card);
    }
    if (NotEnough != 0) {
      output.WriteRawTag(24);
      output.WriteInt32(NotEnough);
    }
    if (BuyPremiumNum != 0) {
      output.WriteRawTag(32);
      output.WriteInt32(BuyPremiumNum);
    }
    if (GetCard != false) {
      output.WriteRawTag(40);
      output.WriteBool(GetCard);
    }
    if (Received != false) {
      output.WriteRawTag(48);
      output.WriteBool(Received);
    }
    if (NextAdsTime != 0L) {
      // Tag 56 is (7 << 3) | 0. This field uses a 64-bit varint, so large values take up to 10
      // bytes.
      output.WriteRawTag(56);
      output.WriteInt64(NextAdsTime);
    }
    if (GetAds != false) {
      output.WriteRawTag(64);
      output.WriteBool(GetAds);
    }
    if (LastCardTime != 0L) {
      output.WriteRawTag(72);
      output.WriteInt64(LastCardTime);
    }
    // The list is written through the packed codec under tag 82, after field 9 and before field
    // 11. That keeps the output in field-number order. An empty list writes nothing.
    cardValue_.WriteTo(ref output, _repeated_cardValue_codec);
    if (TodayBuyPremiumNum != 0) {
      output.WriteRawTag(88);
      output.WriteInt32(TodayBuyPremiumNum);
    }
    if (BuyNormalNum != 0) {
      output.WriteRawTag(96);
      output.WriteInt32(BuyNormalNum);
    }
    if (IsFirstAdGotToday != 0) {
      output.WriteRawTag(104);
      output.WriteInt32(IsFirstAdGotToday);
    }
    // Unknown fields are appended after all known fields, so data that was read but not recognized
    // is sent back out unchanged.
    if (_unknownFields != null) {
      _unknownFields.WriteTo(ref output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public int CalculateSize() {
    // This total must match the bytes InternalWriteTo emits, and each branch mirrors the write
    // branch for the same field. Example: NotEnough = 300 and Free = true give 1 + 2 for the tag
    // and the two-byte varint 300, plus 1 + 1 for the bool, for 5 bytes in all.
    int size = 0;
    if (Free != false) {
      // A set bool costs one tag byte plus one value byte.
      size += 1 + 1;
    }
    if (Card != false) {
      size += 1 + 1;
    }
    if (NotEnough != 0) {
      // Example: 300 encodes as a two-byte varint, so this field costs 3 bytes. A negative int32
      // is sign-extended to 64 bits and costs 1 + 10 bytes.
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(NotEnough);
    }
    if (BuyPremiumNum != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(BuyPremiumNum);
    }
    if (GetCard != false) {
      size += 1 + 1;
    }
    if (Received != false) {
      size += 1 + 1;
    }
    if (NextAdsTime != 0L) {
      size += 1 + pb::CodedOutputStream.ComputeInt64Size(NextAdsTime);
    }
    if (GetAds != false) {
      size += 1 + 1;
    }
    if (LastCardTime != 0L) {
      size += 1 + pb::CodedOutputStream.ComputeInt64Size(LastCardTime);
    }
    // The codec's size covers the tag, the length prefix and the packed element varints. For an
    // empty list it adds 0.
    size += cardValue_.CalculateSize(_repeated_cardValue_codec);
    if (TodayBuyPremiumNum != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(TodayBuyPremiumNum);
    }
    if (BuyNormalNum != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(BuyNormalNum);
    }
    if (IsFirstAdGotToday != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(IsFirstAdGotToday);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void MergeFrom(PbPhysical other) {
    // Merging null is a no-op, not an error.
    if (other == null) {
      return;
    }
    // Only values that are not at their default overwrite this instance. As a result, merging can
    // never reset a field here back to false or 0.
    if (other.Free != false) {
      Free = other.Free;
    }
    if (other.Card != false) {
      Card = other.Card;
    }
    if (other.NotEnough != 0) {
      NotEnough = other.NotEnough;
    }
    if (other.BuyPremiumNum != 0) {
      BuyPremiumNum = other.BuyPremiumNum;
    }
    if (other.GetCard != false) {
      GetCard = other.GetCard;
    }
    if (other.Received != false) {
      Received = other.Received;
    }
    if (other.NextAdsTime != 0L) {
      NextAdsTime = other.NextAdsTime;
    }
    if (other.GetAds != false) {
      GetAds = other.GetAds;
    }
    if (other.LastCardTime != 0L) {
      LastCardTime = other.LastCardTime;
    }
    // Repeated values are appended after this instance's existing elements, not substituted for
    // them. Merging twice therefore duplicates the entries.
    cardValue_.Add(other.cardValue_);
    if (other.TodayBuyPremiumNum != 0) {
      TodayBuyPremiumNum = other.TodayBuyPremiumNum;
    }
    if (other.BuyNormalNum != 0) {
      BuyNormalNum = other.BuyNormalNum;
    }
    if (other.IsFirstAdGotToday != 0) {
      IsFirstAdGotToday = other.IsFirstAdGotToday;
    }
    // Unknown fields from the other message are combined into this instance's set, and a set is
    // created if this instance had none.
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  public void MergeFrom(pb::CodedInputStream input) {
    // The stream drives the read through InternalMergeFrom below. Fields already set here stay set
    // unless the input overrides them.
    input.ReadRawMessage(this);
  }
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
  void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
    uint tag;
    // ReadTag returns 0 once the input is exhausted, which ends the loop. A field that appears
    // more than once is assigned each time, so the last value wins.
    while ((tag = input.ReadTag()) != 0)
    switch(tag) {
      default:
        // Any tag not listed below, including a known field number arriving with an unexpected
        // wire type, is stored as an unknown field rather than rejected.
        _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
        break;
      case 8: {
        Free = input.ReadBool();
        break;
      }
      case 16: {
        Card = input.ReadBool();
        break;
      }
      case 24: {
        NotEnough = input.ReadInt32();
        break;
      }
      case 32: {
        BuyPremiumNum = input.ReadInt32();
        break;
      }
      case 40: {
        GetCard = input.ReadBool();
        break;
      }
      case 48: {
        Received = input.ReadBool();
        break;
      }
      case 56: {
        NextAdsTime = input.ReadInt64();
        break;
      }
      case 64: {
        GetAds = input.ReadBool();
        break;
      }
      case 72: {
        LastCardTime = input.ReadInt64();
        break;
      }
      // Both encodings of field 10 are accepted. Tag 82 is the packed length-delimited form and
      // tag 80, (10 << 3) | 0, is a single unpacked varint. Either way the values are appended to
      // the list.
      case 82:
      case 80: {
        cardValue_.AddEntriesFrom(ref input, _repeated_cardValue_codec);
        break;
      }
      case 88: {
        TodayBuyPremiumNum = input.ReadInt32();
        break;
      }
      case 96: {
        BuyNormalNum = input.ReadInt32();
        break;
      }
      case 104: {
        // Tag 104 is (13 << 3) | 0, the last known field. It is read as a plain int32.
        IsFirstAdGotToday = input.ReadInt32();
        break;
      }
    }
  }
}
#endregion

}

#endregion Designer generated code
