/*
 * Holds a record of nineteen scalar fields and one repeated integer list as a protobuf message,
 * and converts it to and from the protobuf wire format. Writing runs WriteTo, then
 * WriteRawMessage, then InternalWriteTo; reading runs MergeFrom(CodedInputStream), then
 * ReadRawMessage, then InternalMergeFrom. CalculateSize must count exactly the bytes
 * InternalWriteTo emits, field by field and in the same order. Scalars equal to their default
 * (false, 0, 0L or 0F) are skipped by writing, sizing, hashing and object merging, so a default
 * value and an absent field look the same. Tags the reader has no case for are kept in
 * _unknownFields and written back after the known fields.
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
  /// Sealed message type that also implements IBufferMessage, so the library's span-based reader
  /// and writer call InternalMergeFrom and InternalWriteTo with a ParseContext or WriteContext
  /// instead of going through a stream.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
  public sealed class PbGame : pb::IMessage<PbGame>
      , pb::IBufferMessage
  {
    /// <summary>
    /// One parser shared by all callers; its factory creates an empty PbGame, which parsing then
    /// fills through MergeFrom.
    /// </summary>
    private static readonly pb::MessageParser<PbGame> _parser = new pb::MessageParser<PbGame>(() => new PbGame());
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pb::MessageParser<PbGame> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Takes the first message type of PbGameReflection's file descriptor, so this class and that
      // entry must stay in step for reflection and JSON formatting to see the right fields.
      get { return global::Auth.PbGameReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    /// <summary>
    /// Stays null until InternalMergeFrom meets a tag it has no case for; null means there is
    /// nothing extra to write, size, hash or compare.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public PbGame() {
    }

    /// <summary>
    /// Copy constructor used by Clone: scalars are copied by value, while the list and the unknown
    /// fields get their own copies so neither object sees later edits to the other.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public PbGame(PbGame other) : this() {
      noAD_ = other.noAD_;
      firstPraise_ = other.firstPraise_;
      alreadyPraise_ = other.alreadyPraise_;
      newPlayer_ = other.newPlayer_;
      music_ = other.music_;
      fillX_ = other.fillX_;
      sound_ = other.sound_;
      collect_ = other.collect_;
      fruitCol_ = other.fruitCol_;
      firstTime_ = other.firstTime_;
      date_ = other.date_;
      todayEnd_ = other.todayEnd_;
      playerDaysReal_ = other.playerDaysReal_;
      isTotalDay_ = other.isTotalDay_;
      sweetActOpenTimes_ = other.sweetActOpenTimes_;
      sweetActFirstTime_ = other.sweetActFirstTime_;
      sweetActIsOpen_ = other.sweetActIsOpen_;
      sweetActFristEnterAuge_ = other.sweetActFristEnterAuge_;
      cameraSize_ = other.cameraSize_;
      // The list is cloned, not shared, so adding to the copy's MergeGiftShown leaves the source
      // untouched; its int elements need no deeper copy.
      mergeGiftShown_ = other.mergeGiftShown_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    /// <summary>
    /// Returns an independent copy built by the copy constructor.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public PbGame Clone() {
      return new PbGame(this);
    }

    /// <summary>Field number for the "NoAD" field.</summary>
    public const int NoADFieldNumber = 1;
    /// <summary>
    /// Field 1 uses wire tag 8, that is (1 &lt;&lt; 3) | 0 for the varint wire type; the other bool
    /// fields numbered up to 9 follow the same rule, giving 16, 24 and so on up to 72, each tag
    /// plus value taking 2 bytes.
    /// </summary>
    private bool noAD_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool NoAD {
      get { return noAD_; }
      set {
        noAD_ = value;
      }
    }

    /// <summary>Field number for the "FirstPraise" field.</summary>
    public const int FirstPraiseFieldNumber = 2;
    private bool firstPraise_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool FirstPraise {
      get { return firstPraise_; }
      set {
        firstPraise_ = value;
      }
    }

    /// <summary>Field number for the "AlreadyPraise" field.</summary>
    public const int AlreadyPraiseFieldNumber = 3;
    private bool alreadyPraise_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool AlreadyPraise {
      get { return alreadyPraise_; }
      set {
        alreadyPraise_ = value;
      }
    }

    /// <summary>Field number for the "NewPlayer" field.</summary>
    public const int NewPlayerFieldNumber = 4;
    private bool newPlayer_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool NewPlayer {
      get { return newPlayer_; }
      set {
        newPlayer_ = value;
      }
    }

    /// <summary>Field number for the "Music" field.</summary>
    public const int MusicFieldNumber = 5;
    private bool music_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Music {
      get { return music_; }
      set {
        music_ = value;
      }
    }

    /// <summary>Field number for the "FillX" field.</summary>
    public const int FillXFieldNumber = 6;
    private bool fillX_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool FillX {
      get { return fillX_; }
      set {
        fillX_ = value;
      }
    }

    /// <summary>Field number for the "Sound" field.</summary>
    public const int SoundFieldNumber = 7;
    private bool sound_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Sound {
      get { return sound_; }
      set {
        sound_ = value;
      }
    }

    /// <summary>Field number for the "Collect" field.</summary>
    public const int CollectFieldNumber = 8;
    private bool collect_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Collect {
      get { return collect_; }
      set {
        collect_ = value;
      }
    }

    /// <summary>Field number for the "FruitCol" field.</summary>
    public const int FruitColFieldNumber = 9;
    private bool fruitCol_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool FruitCol {
      get { return fruitCol_; }
      set {
        fruitCol_ = value;
      }
    }

    /// <summary>Field number for the "FirstTime" field.</summary>
    public const int FirstTimeFieldNumber = 10;
    /// <summary>
    /// Written as an int64 varint under tag 80, which is 10 &lt;&lt; 3; a small positive value such
    /// as 5 costs 1 byte after the tag, while any negative value costs the full 10 bytes, which
    /// CalculateSize gets from ComputeInt64Size.
    /// </summary>
    private long firstTime_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public long FirstTime {
      get { return firstTime_; }
      set {
        firstTime_ = value;
      }
    }

    /// <summary>Field number for the "Date" field.</summary>
    public const int DateFieldNumber = 11;
    /// <summary>
    /// Int32 varint under tag 88; a negative value is sign-extended on the wire, so Date = -1
    /// counts as 1 tag byte plus 10 value bytes, 11 in CalculateSize.
    /// </summary>
    private int date_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int Date {
      get { return date_; }
      set {
        date_ = value;
      }
    }

    /// <summary>Field number for the "TodayEnd" field.</summary>
    public const int TodayEndFieldNumber = 12;
    private long todayEnd_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public long TodayEnd {
      get { return todayEnd_; }
      set {
        todayEnd_ = value;
      }
    }

    /// <summary>Field number for the "PlayerDaysReal" field.</summary>
    public const int PlayerDaysRealFieldNumber = 13;
    private int playerDaysReal_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int PlayerDaysReal {
      get { return playerDaysReal_; }
      set {
        playerDaysReal_ = value;
      }
    }

    /// <summary>Field number for the "IsTotalDay" field.</summary>
    public const int IsTotalDayFieldNumber = 14;
    private bool isTotalDay_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool IsTotalDay {
      get { return isTotalDay_; }
      set {
        isTotalDay_ = value;
      }
    }

    /// <summary>Field number for the "SweetAct_OpenTimes" field.</summary>
    public const int SweetActOpenTimesFieldNumber = 15;
    /// <summary>
    /// Field 15 is the last one whose tag fits in one byte: (15 &lt;&lt; 3) | 0 = 120.
    /// </summary>
    private long sweetActOpenTimes_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public long SweetActOpenTimes {
      get { return sweetActOpenTimes_; }
      set {
        sweetActOpenTimes_ = value;
      }
    }

    /// <summary>Field number for the "SweetAct_FirstTime" field.</summary>
    public const int SweetActFirstTimeFieldNumber = 16;
    /// <summary>
    /// Field 16 gives tag 128, which as a varint needs two bytes, 0x80 then 0x01; that is why
    /// InternalWriteTo calls WriteRawTag(128, 1) and CalculateSize adds 2 for every field from here
    /// on.
    /// </summary>
    private long sweetActFirstTime_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public long SweetActFirstTime {
      get { return sweetActFirstTime_; }
      set {
        sweetActFirstTime_ = value;
      }
    }

    /// <summary>Field number for the "SweetAct_IsOpen" field.</summary>
    public const int SweetActIsOpenFieldNumber = 17;
    private bool sweetActIsOpen_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool SweetActIsOpen {
      get { return sweetActIsOpen_; }
      set {
        sweetActIsOpen_ = value;
      }
    }

    /// <summary>Field number for the "SweetAct_FristEnterAuge" field.</summary>
    public const int SweetActFristEnterAugeFieldNumber = 18;
    private bool sweetActFristEnterAuge_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool SweetActFristEnterAuge {
      get { return sweetActFristEnterAuge_; }
      set {
        sweetActFristEnterAuge_ = value;
      }
    }

    /// <summary>Field number for the "CameraSize" field.</summary>
    public const int CameraSizeFieldNumber = 19;
    /// <summary>
    /// Uses wire type 5 (fixed32): tag (19 &lt;&lt; 3) | 5 = 157, written as the two bytes 157 and
    /// 1, and the float itself is 4 bytes, so a non-zero CameraSize adds exactly 6 bytes.
    /// </summary>
    private float cameraSize_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public float CameraSize {
      get { return cameraSize_; }
      set {
        cameraSize_ = value;
      }
    }

    /// <summary>Field number for the "MergeGiftShown" field.</summary>
    public const int MergeGiftShownFieldNumber = 20;
    /// <summary>
    /// 162 is (20 &lt;&lt; 3) | 2, the length-delimited tag, so the list is written packed: one
    /// tag, one byte-length prefix, then the varint values back to back.
    /// </summary>
    private static readonly pb::FieldCodec<int> _repeated_mergeGiftShown_codec
        = pb::FieldCodec.ForInt32(162);
    /// <summary>
    /// Readonly with no setter on MergeGiftShown, so callers edit this one list in place; Clone and
    /// MergeFrom copy entries out of it rather than sharing it.
    /// </summary>
    private readonly pbc::RepeatedField<int> mergeGiftShown_ = new pbc::RepeatedField<int>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public pbc::RepeatedField<int> MergeGiftShown {
      get { return mergeGiftShown_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override bool Equals(object other) {
      // The as cast turns null or any other type into null, which the typed overload answers with
      // false.
      return Equals(other as PbGame);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public bool Equals(PbGame other) {
      // Null is never equal; the same instance is equal without comparing fields.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Compares fields in field-number order and stops at the first difference.
      if (NoAD != other.NoAD) return false;
      if (FirstPraise != other.FirstPraise) return false;
      if (AlreadyPraise != other.AlreadyPraise) return false;
      if (NewPlayer != other.NewPlayer) return false;
      if (Music != other.Music) return false;
      if (FillX != other.FillX) return false;
      if (Sound != other.Sound) return false;
      if (Collect != other.Collect) return false;
      if (FruitCol != other.FruitCol) return false;
      if (FirstTime != other.FirstTime) return false;
      if (Date != other.Date) return false;
      if (TodayEnd != other.TodayEnd) return false;
      if (PlayerDaysReal != other.PlayerDaysReal) return false;
      if (IsTotalDay != other.IsTotalDay) return false;
      if (SweetActOpenTimes != other.SweetActOpenTimes) return false;
      if (SweetActFirstTime != other.SweetActFirstTime) return false;
      if (SweetActIsOpen != other.SweetActIsOpen) return false;
      if (SweetActFristEnterAuge != other.SweetActFristEnterAuge) return false;
      // Compares the float by bit pattern, so two NaNs with the same bits count as equal while
      // 0.0f and -0.0f do not.
      if (!pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.Equals(CameraSize, other.CameraSize)) return false;
      // Lists are equal only with the same count and the same values in the same order.
      if(!mergeGiftShown_.Equals(other.mergeGiftShown_)) return false;
      // The static object.Equals returns true when both sets are null and otherwise defers to the
      // set's own comparison.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override int GetHashCode() {
      // Starts at 1 and XORs in the hash of each non-default scalar; skipping defaults matches
      // Equals, since a default field contributes nothing on either side.
      int hash = 1;
      if (NoAD != false) hash ^= NoAD.GetHashCode();
      if (FirstPraise != false) hash ^= FirstPraise.GetHashCode();
      if (AlreadyPraise != false) hash ^= AlreadyPraise.GetHashCode();
      if (NewPlayer != false) hash ^= NewPlayer.GetHashCode();
      if (Music != false) hash ^= Music.GetHashCode();
      if (FillX != false) hash ^= FillX.GetHashCode();
      if (Sound != false) hash ^= Sound.GetHashCode();
      if (Collect != false) hash ^= Collect.GetHashCode();
      if (FruitCol != false) hash ^= FruitCol.GetHashCode();
      if (FirstTime != 0L) hash ^= FirstTime.GetHashCode();
      if (Date != 0) hash ^= Date.GetHashCode();
      if (TodayEnd != 0L) hash ^= TodayEnd.GetHashCode();
      if (PlayerDaysReal != 0) hash ^= PlayerDaysReal.GetHashCode();
      if (IsTotalDay != false) hash ^= IsTotalDay.GetHashCode();
      if (SweetActOpenTimes != 0L) hash ^= SweetActOpenTimes.GetHashCode();
      if (SweetActFirstTime != 0L) hash ^= SweetActFirstTime.GetHashCode();
      if (SweetActIsOpen != false) hash ^= SweetActIsOpen.GetHashCode();
      if (SweetActFristEnterAuge != false) hash ^= SweetActFristEnterAuge.GetHashCode();
      if (CameraSize != 0F) hash ^= pbc::ProtobufEqualityComparers.BitwiseSingleEqualityComparer.GetHashCode(CameraSize);
      // The list hash is mixed in whether or not the list is empty.
      hash ^= mergeGiftShown_.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public override string ToString() {
      // Returns the message as JSON text for logging and debugging, not as the binary wire format.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      // Hands the stream to the library, which calls InternalWriteTo below.
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Emits each non-default field in field-number order as raw tag then value, using the same
      // tag values that InternalMergeFrom switches on.
      if (NoAD != false) {
        output.WriteRawTag(8);
        output.WriteBool(NoAD);
      }
      if (FirstPraise != false) {
        output.WriteRawTag(16);
        output.WriteBool(FirstPraise);
      }
      if (AlreadyPraise != false) {
        output.WriteRawTag(24);
        output.WriteBool(AlreadyPraise);
      }
      if (NewPlayer != false) {
        output.WriteRawTag(32);
        output.WriteBool(NewPlayer);
      }
      if (Music != false) {
        output.WriteRawTag(40);
        output.WriteBool(Music);
      }
      if (FillX != false) {
        output.WriteRawTag(48);
        output.WriteBool(FillX);
      }
      if (Sound != false) {
        output.WriteRawTag(56);
        output.WriteBool(Sound);
      }
      if (Collect != false) {
        output.WriteRawTag(64);
        output.WriteBool(Collect);
      }
      if (FruitCol != false) {
        output.WriteRawTag(72);
        output.WriteBool(FruitCol);
      }
      if (FirstTime != 0L) {
        output.WriteRawTag(80);
        output.WriteInt64(FirstTime);
      }
      if (Date != 0) {
        output.WriteRawTag(88);
        output.WriteInt32(Date);
      }
      if (TodayEnd != 0L) {
        output.WriteRawTag(96);
        output.WriteInt64(TodayEnd);
      }
      if (PlayerDaysReal != 0) {
        output.WriteRawTag(104);
        output.WriteInt32(PlayerDaysReal);
      }
      if (IsTotalDay != false) {
        output.WriteRawTag(112);
        output.WriteBool(IsTotalDay);
      }
      if (SweetActOpenTimes != 0L) {
        output.WriteRawTag(120);
        output.WriteInt64(SweetActOpenTimes);
      }
      if (SweetActFirstTime != 0L) {
        output.WriteRawTag(128, 1);
        output.WriteInt64(SweetActFirstTime);
      }
      if (SweetActIsOpen != false) {
        output.WriteRawTag(136, 1);
        output.WriteBool(SweetActIsOpen);
      }
      if (SweetActFristEnterAuge != false) {
        output.WriteRawTag(144, 1);
        output.WriteBool(SweetActFristEnterAuge);
      }
      if (CameraSize != 0F) {
        output.WriteRawTag(157, 1);
        output.WriteFloat(CameraSize);
      }
      // The codec writes the packed tag, the byte length, then each value; an empty list writes
      // nothing.
      mergeGiftShown_.WriteTo(ref output, _repeated_mergeGiftShown_codec);
      // Unknown fields kept from parsing are written last, after all known fields.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public int CalculateSize() {
      // Adds tag bytes plus value bytes for each non-default field; for example NoAD = true and
      // CameraSize = 1.5f give (1 + 1) + (2 + 4) = 8 bytes, and an all-default message with an
      // empty list gives 0.
      int size = 0;
      if (NoAD != false) {
        size += 1 + 1;
      }
      if (FirstPraise != false) {
        size += 1 + 1;
      }
      if (AlreadyPraise != false) {
        size += 1 + 1;
      }
      if (NewPlayer != false) {
        size += 1 + 1;
      }
      if (Music != false) {
        size += 1 + 1;
      }
      if (FillX != false) {
        size += 1 + 1;
      }
      if (Sound != false) {
        size += 1 + 1;
      }
      if (Collect != false) {
        size += 1 + 1;
      }
      if (FruitCol != false) {
        size += 1 + 1;
      }
      if (FirstTime != 0L) {
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(FirstTime);
      }
      if (Date != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Date);
      }
      if (TodayEnd != 0L) {
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(TodayEnd);
      }
      if (PlayerDaysReal != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(PlayerDaysReal);
      }
      if (IsTotalDay != false) {
        size += 1 + 1;
      }
      if (SweetActOpenTimes != 0L) {
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(SweetActOpenTimes);
      }
      if (SweetActFirstTime != 0L) {
        size += 2 + pb::CodedOutputStream.ComputeInt64Size(SweetActFirstTime);
      }
      if (SweetActIsOpen != false) {
        size += 2 + 1;
      }
      if (SweetActFristEnterAuge != false) {
        size += 2 + 1;
      }
      if (CameraSize != 0F) {
        size += 2 + 4;
      }
      // Covers tag, length prefix and values of the packed list; the list [1, 300] counts 1 tag
      // byte + 1 length byte + 1 + 2 value bytes = 5.
      size += mergeGiftShown_.CalculateSize(_repeated_mergeGiftShown_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(PbGame other) {
      // Merging null changes nothing.
      if (other == null) {
        return;
      }
      // Only non-default values overwrite, so merging a message whose NoAD is false into one whose
      // NoAD is true leaves it true; a default here can never clear a value already set.
      if (other.NoAD != false) {
        NoAD = other.NoAD;
      }
      if (other.FirstPraise != false) {
        FirstPraise = other.FirstPraise;
      }
      if (other.AlreadyPraise != false) {
        AlreadyPraise = other.AlreadyPraise;
      }
      if (other.NewPlayer != false) {
        NewPlayer = other.NewPlayer;
      }
      if (other.Music != false) {
        Music = other.Music;
      }
      if (other.FillX != false) {
        FillX = other.FillX;
      }
      if (other.Sound != false) {
        Sound = other.Sound;
      }
      if (other.Collect != false) {
        Collect = other.Collect;
      }
      if (other.FruitCol != false) {
        FruitCol = other.FruitCol;
      }
      if (other.FirstTime != 0L) {
        FirstTime = other.FirstTime;
      }
      if (other.Date != 0) {
        Date = other.Date;
      }
      if (other.TodayEnd != 0L) {
        TodayEnd = other.TodayEnd;
      }
      if (other.PlayerDaysReal != 0) {
        PlayerDaysReal = other.PlayerDaysReal;
      }
      if (other.IsTotalDay != false) {
        IsTotalDay = other.IsTotalDay;
      }
      if (other.SweetActOpenTimes != 0L) {
        SweetActOpenTimes = other.SweetActOpenTimes;
      }
      if (other.SweetActFirstTime != 0L) {
        SweetActFirstTime = other.SweetActFirstTime;
      }
      if (other.SweetActIsOpen != false) {
        SweetActIsOpen = other.SweetActIsOpen;
      }
      if (other.SweetActFristEnterAuge != false) {
        SweetActFristEnterAuge = other.SweetActFristEnterAuge;
      }
      if (other.CameraSize != 0F) {
        CameraSize = other.CameraSize;
      }
      // Entries are appended, not replaced, so merging the same source twice doubles its list
      // entries.
      mergeGiftShown_.Add(other.mergeGiftShown_);
      // Combines both unknown-field sets; the result stays null when both are null.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // Hands the stream to the library, which calls InternalMergeFrom below.
      input.ReadRawMessage(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop; each known tag sets its
      // field, so when a field appears twice the later value wins.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Any unmatched tag lands here, including a known field number sent with another wire
            // type, such as field 1 as length-delimited tag 10; the field is kept, not dropped.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            // Unlike MergeFrom(PbGame), a value read from the wire is assigned even when it is
            // false or zero.
            NoAD = input.ReadBool();
            break;
          }
          case 16: {
            FirstPraise = input.ReadBool();
            break;
          }
          case 24: {
            AlreadyPraise = input.ReadBool();
            break;
          }
          case 32: {
            NewPlayer = input.ReadBool();
            break;
          }
          case 40: {
            Music = input.ReadBool();
            break;
          }
          case 48: {
            FillX = input.ReadBool();
            break;
          }
          case 56: {
            Sound = input.ReadBool();
            break;
          }
          case 64: {
            Collect = input.ReadBool();
            break;
          }
          case 72: {
            FruitCol = input.ReadBool();
            break;
          }
          case 80: {
            FirstTime = input.ReadInt64();
            break;
          }
          case 88: {
            Date = input.ReadInt32();
            break;
          }
          case 96: {
            TodayEnd = input.ReadInt64();
            break;
          }
          case 104: {
            PlayerDaysReal = input.ReadInt32();
            break;
          }
          case 112: {
            IsTotalDay = input.ReadBool();
            break;
          }
          case 120: {
            SweetActOpenTimes = input.ReadInt64();
            break;
          }
          case 128: {
            SweetActFirstTime = input.ReadInt64();
            break;
          }
          case 136: {
            SweetActIsOpen = input.ReadBool();
            break;
          }
          case 144: {
            SweetActFristEnterAuge = input.ReadBool();
            break;
          }
          case 157: {
            CameraSize = input.ReadFloat();
            break;
          }
          // Accepts both the packed form (162) and one-value-per-tag form (160, wire type 0) of
          // field 20; either way AddEntriesFrom appends to the existing list.
          case 162:
          case 160: {
            mergeGiftShown_.AddEntriesFrom(ref input, _repeated_mergeGiftShown_codec);
            break;
          }
        }
      }
    }

  }

  #endregion

}

#endregion Designer generated code
