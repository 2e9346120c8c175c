/*
 * Holds shop state as a protobuf message and converts it to and from the protobuf wire format
 * through the Google.Protobuf runtime. Parsing enters through Parser or
 * MergeFrom(CodedInputStream), both of which reach InternalMergeFrom. Writing enters through
 * WriteTo, which reaches InternalWriteTo. CalculateSize must count exactly the bytes
 * InternalWriteTo emits, since the runtime sizes buffers and length prefixes from it. A field left
 * at its default (null, zero or false) is skipped on write, on merge and in hashing, so a default
 * cannot be told apart from an absent field. Tags this type does not recognise are kept in
 * _unknownFields and written back out.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;

namespace Auth {

  /// <summary>商城数据</summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed partial class PbShop : pb::IMessage<PbShop>
      , pb::IBufferMessage
  {
    /// <summary>
    /// A single shared parser whose factory builds an empty PbShop for each parse, so every parse
    /// starts from all-default fields.
    /// </summary>
    private static readonly pb::MessageParser<PbShop> _parser = new pb::MessageParser<PbShop>(() => new PbShop());

    /// <summary>
    /// Stays null until an unknown tag is read or merged in, which is why each method that touches
    /// it checks for null first.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::MessageParser<PbShop> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Index 5 picks this type from the file descriptor's message list. If the message order in
      // that descriptor changes, this index must change with it, or reflection and JSON formatting
      // will describe the wrong type.
      get { return global::Auth.PbShopReflection.Descriptor.MessageTypes[5]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public PbShop() {
      // Per the language rules for partial methods, this call is dropped if no other part of the
      // class implements OnConstruction. The copy constructor runs it too, through this().
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public PbShop(PbShop other) : this() {
      // Nested messages are cloned rather than shared, so changing a sub-message on the copy never
      // affects the original. The int and bool fields are copied by value.
      homeShop_ = other.homeShop_ != null ? other.homeShop_.Clone() : null;
      firstCharge_ = other.firstCharge_ != null ? other.firstCharge_.Clone() : null;
      stopBuyCharge_ = other.stopBuyCharge_ != null ? other.stopBuyCharge_.Clone() : null;
      monthCard_ = other.monthCard_ != null ? other.monthCard_.Clone() : null;
      homeDecorateRedTip_ = other.homeDecorateRedTip_;
      shopLotteryTimes_ = other.shopLotteryTimes_;
      shopBuyTimes_ = other.shopBuyTimes_;
      shopWatchTimes_ = other.shopWatchTimes_;
      mainWatchTimes_ = other.mainWatchTimes_;
      homeWatchTimes_ = other.homeWatchTimes_;
      isBuy199_ = other.isBuy199_;
      recharge_ = other.recharge_ != null ? other.recharge_.Clone() : null;
      // Carries unrecognised fields over as well, so the copy writes out the same bytes as the
      // original.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public PbShop Clone() {
      // Deep copy made through the copy constructor above.
      return new PbShop(this);
    }

    /// <summary>Field number for the "HomeShop" field.</summary>
    public const int HomeShopFieldNumber = 1;
    /// <summary>
    /// Null means the field is absent. The getter returns null rather than an empty instance, so
    /// callers must null-check HomeShop before reading from it.
    /// </summary>
    private global::Auth.PbShopHomeShop homeShop_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public global::Auth.PbShopHomeShop HomeShop {
      get { return homeShop_; }
      set {
        // No null check, so assigning null clears the field and drops it from the next write.
        homeShop_ = value;
      }
    }

    /// <summary>Field number for the "FirstCharge" field.</summary>
    public const int FirstChargeFieldNumber = 2;
    private global::Auth.PbShopFirstCharge firstCharge_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public global::Auth.PbShopFirstCharge FirstCharge {
      get { return firstCharge_; }
      set {
        firstCharge_ = value;
      }
    }

    /// <summary>Field number for the "StopBuyCharge" field.</summary>
    public const int StopBuyChargeFieldNumber = 3;
    private global::Auth.PbShopStopBuyCharge stopBuyCharge_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public global::Auth.PbShopStopBuyCharge StopBuyCharge {
      get { return stopBuyCharge_; }
      set {
        stopBuyCharge_ = value;
      }
    }

    /// <summary>Field number for the "MonthCard" field.</summary>
    public const int MonthCardFieldNumber = 4;
    private global::Auth.PbShopMonthCard monthCard_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public global::Auth.PbShopMonthCard MonthCard {
      get { return monthCard_; }
      set {
        monthCard_ = value;
      }
    }

    /// <summary>Field number for the "HomeDecorateRedTip" field.</summary>
    public const int HomeDecorateRedTipFieldNumber = 5;
    /// <summary>
    /// A value of false is never written and never overwrites anything on merge.
    /// </summary>
    private bool homeDecorateRedTip_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool HomeDecorateRedTip {
      get { return homeDecorateRedTip_; }
      set {
        homeDecorateRedTip_ = value;
      }
    }

    /// <summary>Field number for the "ShopLotteryTimes" field.</summary>
    public const int ShopLotteryTimesFieldNumber = 6;
    /// <summary>
    /// Written as a plain int32 varint. A negative value still takes 10 bytes on the wire.
    /// </summary>
    private int shopLotteryTimes_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int ShopLotteryTimes {
      get { return shopLotteryTimes_; }
      set {
        shopLotteryTimes_ = value;
      }
    }

    /// <summary>Field number for the "ShopBuyTimes" field.</summary>
    public const int ShopBuyTimesFieldNumber = 7;
    private int shopBuyTimes_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int ShopBuyTimes {
      get { return shopBuyTimes_; }
      set {
        shopBuyTimes_ = value;
      }
    }

    /// <summary>Field number for the "ShopWatchTimes" field.</summary>
    public const int ShopWatchTimesFieldNumber = 8;
    private int shopWatchTimes_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int ShopWatchTimes {
      get { return shopWatchTimes_; }
      set {
        shopWatchTimes_ = value;
      }
    }

    /// <summary>Field number for the "MainWatchTimes" field.</summary>
    public const int MainWatchTimesFieldNumber = 9;
    private int mainWatchTimes_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int MainWatchTimes {
      get { return mainWatchTimes_; }
      set {
        mainWatchTimes_ = value;
      }
    }

    /// <summary>Field number for the "HomeWatchTimes" field.</summary>
    public const int HomeWatchTimesFieldNumber = 10;
    private int homeWatchTimes_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int HomeWatchTimes {
      get { return homeWatchTimes_; }
      set {
        homeWatchTimes_ = value;
      }
    }

    /// <summary>Field number for the "IsBuy199" field.</summary>
    public const int IsBuy199FieldNumber = 11;
    private bool isBuy199_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool IsBuy199 {
      get { return isBuy199_; }
      set {
        isBuy199_ = value;
      }
    }

    /// <summary>Field number for the "Recharge" field.</summary>
    public const int RechargeFieldNumber = 12;
    private global::Auth.PbShopRecharge recharge_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public global::Auth.PbShopRecharge Recharge {
      get { return recharge_; }
      set {
        recharge_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override bool Equals(object other) {
      // The `as` cast yields null for any other type, and the typed overload returns false for
      // null.
      return Equals(other as PbShop);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Equals(PbShop other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // object.Equals treats two nulls as equal and one null as unequal. Otherwise it calls the
      // nested message's own Equals, so the comparison is deep.
      if (!object.Equals(HomeShop, other.HomeShop)) return false;
      if (!object.Equals(FirstCharge, other.FirstCharge)) return false;
      if (!object.Equals(StopBuyCharge, other.StopBuyCharge)) return false;
      if (!object.Equals(MonthCard, other.MonthCard)) return false;
      if (HomeDecorateRedTip != other.HomeDecorateRedTip) return false;
      if (ShopLotteryTimes != other.ShopLotteryTimes) return false;
      if (ShopBuyTimes != other.ShopBuyTimes) return false;
      if (ShopWatchTimes != other.ShopWatchTimes) return false;
      if (MainWatchTimes != other.MainWatchTimes) return false;
      if (HomeWatchTimes != other.HomeWatchTimes) return false;
      if (IsBuy199 != other.IsBuy199) return false;
      if (!object.Equals(Recharge, other.Recharge)) return false;
      // Unknown fields take part in equality, so two messages with the same known fields but
      // different unrecognised data are not equal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override int GetHashCode() {
      // The hash starts at 1 and XORs in the hash of each non-default field. Example: with only
      // ShopBuyTimes = 3 set, int's hash is the value itself, so the hash is 1 ^ 3 = 2. Equal
      // messages have equal fields, so they always hash alike.
      int hash = 1;
      if (homeShop_ != null) hash ^= HomeShop.GetHashCode();
      if (firstCharge_ != null) hash ^= FirstCharge.GetHashCode();
      if (stopBuyCharge_ != null) hash ^= StopBuyCharge.GetHashCode();
      if (monthCard_ != null) hash ^= MonthCard.GetHashCode();
      if (HomeDecorateRedTip != false) hash ^= HomeDecorateRedTip.GetHashCode();
      if (ShopLotteryTimes != 0) hash ^= ShopLotteryTimes.GetHashCode();
      if (ShopBuyTimes != 0) hash ^= ShopBuyTimes.GetHashCode();
      if (ShopWatchTimes != 0) hash ^= ShopWatchTimes.GetHashCode();
      if (MainWatchTimes != 0) hash ^= MainWatchTimes.GetHashCode();
      if (HomeWatchTimes != 0) hash ^= HomeWatchTimes.GetHashCode();
      if (IsBuy199 != false) hash ^= IsBuy199.GetHashCode();
      if (recharge_ != null) hash ^= Recharge.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override string ToString() {
      // Renders the message as JSON for logs and the debugger display; it is not meant for parsing
      // back.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // WriteRawMessage drives InternalWriteTo below with the stream's write context.
      output.WriteRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Each tag byte is (field number << 3) | wire type. Here 10 = (1 << 3) | 2, which marks
      // field 1 as length-delimited. Fields are written in ascending field-number order.
      if (homeShop_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(HomeShop);
      }
      if (firstCharge_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(FirstCharge);
      }
      if (stopBuyCharge_ != null) {
        output.WriteRawTag(26);
        output.WriteMessage(StopBuyCharge);
      }
      if (monthCard_ != null) {
        output.WriteRawTag(34);
        output.WriteMessage(MonthCard);
      }
      if (HomeDecorateRedTip != false) {
        // 40 = (5 << 3) | 0, which marks field 5 as a varint.
        output.WriteRawTag(40);
        output.WriteBool(HomeDecorateRedTip);
      }
      if (ShopLotteryTimes != 0) {
        // 48 = (6 << 3) | 0. The remaining int fields follow the same pattern up to 80 for field
        // 10.
        output.WriteRawTag(48);
        output.WriteInt32(ShopLotteryTimes);
      }
      if (ShopBuyTimes != 0) {
        output.WriteRawTag(56);
        output.WriteInt32(ShopBuyTimes);
      }
      if (ShopWatchTimes != 0) {
        output.WriteRawTag(64);
        output.WriteInt32(ShopWatchTimes);
      }
      if (MainWatchTimes != 0) {
        output.WriteRawTag(72);
        output.WriteInt32(MainWatchTimes);
      }
      if (HomeWatchTimes != 0) {
        output.WriteRawTag(80);
        output.WriteInt32(HomeWatchTimes);
      }
      if (IsBuy199 != false) {
        output.WriteRawTag(88);
        output.WriteBool(IsBuy199);
      }
      if (recharge_ != null) {
        // 98 = (12 << 3) | 2. It still fits in one tag byte because it is below 128, which is why
        // CalculateSize counts 1 for every tag here.
        output.WriteRawTag(98);
        output.WriteMessage(Recharge);
      }
      if (_unknownFields != null) {
        // Unrecognised fields go out after all known fields.
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int CalculateSize() {
      // Each present field costs one tag byte plus its payload. Example: ShopBuyTimes = 300 needs
      // a 2-byte varint, since 300 is over 127 but under 16384, so it adds 1 + 2 = 3 bytes.
      int size = 0;
      if (homeShop_ != null) {
        // ComputeMessageSize includes the nested message's length prefix as well as its body.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(HomeShop);
      }
      if (firstCharge_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(FirstCharge);
      }
      if (stopBuyCharge_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(StopBuyCharge);
      }
      if (monthCard_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(MonthCard);
      }
      if (HomeDecorateRedTip != false) {
        // A bool is one tag byte plus one value byte. Only true reaches this branch.
        size += 1 + 1;
      }
      if (ShopLotteryTimes != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(ShopLotteryTimes);
      }
      if (ShopBuyTimes != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(ShopBuyTimes);
      }
      if (ShopWatchTimes != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(ShopWatchTimes);
      }
      if (MainWatchTimes != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(MainWatchTimes);
      }
      if (HomeWatchTimes != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(HomeWatchTimes);
      }
      if (IsBuy199 != false) {
        size += 1 + 1;
      }
      if (recharge_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Recharge);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(PbShop other) {
      // Merging null is a no-op.
      if (other == null) {
        return;
      }
      if (other.homeShop_ != null) {
        // An empty nested instance is created first so that the other message's fields merge into
        // it recursively, rather than this side's nested object being replaced by reference.
        if (homeShop_ == null) {
          HomeShop = new global::Auth.PbShopHomeShop();
        }
        HomeShop.MergeFrom(other.HomeShop);
      }
      if (other.firstCharge_ != null) {
        if (firstCharge_ == null) {
          FirstCharge = new global::Auth.PbShopFirstCharge();
        }
        FirstCharge.MergeFrom(other.FirstCharge);
      }
      if (other.stopBuyCharge_ != null) {
        if (stopBuyCharge_ == null) {
          StopBuyCharge = new global::Auth.PbShopStopBuyCharge();
        }
        StopBuyCharge.MergeFrom(other.StopBuyCharge);
      }
      if (other.monthCard_ != null) {
        if (monthCard_ == null) {
          MonthCard = new global::Auth.PbShopMonthCard();
        }
        MonthCard.MergeFrom(other.MonthCard);
      }
      // Only true is copied, so merging a message whose flag is false cannot clear a true here.
      // Likewise, zero counters below never reset nonzero ones.
      if (other.HomeDecorateRedTip != false) {
        HomeDecorateRedTip = other.HomeDecorateRedTip;
      }
      if (other.ShopLotteryTimes != 0) {
        ShopLotteryTimes = other.ShopLotteryTimes;
      }
      if (other.ShopBuyTimes != 0) {
        ShopBuyTimes = other.ShopBuyTimes;
      }
      if (other.ShopWatchTimes != 0) {
        ShopWatchTimes = other.ShopWatchTimes;
      }
      if (other.MainWatchTimes != 0) {
        MainWatchTimes = other.MainWatchTimes;
      }
      if (other.HomeWatchTimes != 0) {
        HomeWatchTimes = other.HomeWatchTimes;
      }
      if (other.IsBuy199 != false) {
        IsBuy199 = other.IsBuy199;
      }
      if (other.recharge_ != null) {
        if (recharge_ == null) {
          Recharge = new global::Auth.PbShopRecharge();
        }
        Recharge.MergeFrom(other.Recharge);
      }
      // Returns the combined set, which is why the result is assigned back.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // ReadRawMessage sets up a parse context and calls InternalMergeFrom below.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, or at the end of the current nested message's
      // length. That ends the loop.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Any tag not matched below, including a known field number sent with a different wire
            // type, is stored rather than rejected.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // If the same nested field appears more than once, the later bytes merge into the
            // existing instance instead of replacing it, as the protobuf format requires.
            if (homeShop_ == null) {
              HomeShop = new global::Auth.PbShopHomeShop();
            }
            input.ReadMessage(HomeShop);
            break;
          }
          case 18: {
            if (firstCharge_ == null) {
              FirstCharge = new global::Auth.PbShopFirstCharge();
            }
            input.ReadMessage(FirstCharge);
            break;
          }
          case 26: {
            if (stopBuyCharge_ == null) {
              StopBuyCharge = new global::Auth.PbShopStopBuyCharge();
            }
            input.ReadMessage(StopBuyCharge);
            break;
          }
          case 34: {
            if (monthCard_ == null) {
              MonthCard = new global::Auth.PbShopMonthCard();
            }
            input.ReadMessage(MonthCard);
            break;
          }
          case 40: {
            // For scalar fields, the last occurrence in the input wins.
            HomeDecorateRedTip = input.ReadBool();
            break;
          }
          case 48: {
            ShopLotteryTimes = input.ReadInt32();
            break;
          }
          case 56: {
            ShopBuyTimes = input.ReadInt32();
            break;
          }
          case 64: {
            ShopWatchTimes = input.ReadInt32();
            break;
          }
          case 72: {
            MainWatchTimes = input.ReadInt32();
            break;
          }
          case 80: {
            HomeWatchTimes = input.ReadInt32();
            break;
          }
          case 88: {
            IsBuy199 = input.ReadBool();
            break;
          }
          case 98: {
            if (recharge_ == null) {
              Recharge = new global::Auth.PbShopRecharge();
            }
            input.ReadMessage(Recharge);
            break;
          }
        }
      }
    }

  }

}

#endregion Designer generated code
