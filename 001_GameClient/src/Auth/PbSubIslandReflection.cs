#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Auth {

  /// <summary>Holder for reflection information generated from Proto/PbSubIsland.proto</summary>
  public static class PbSubIslandReflection {

    #region Descriptor
    /// <summary>File descriptor for Proto/PbSubIsland.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the cached descriptor. Because reading a static member triggers the static
      // constructor first, the value is already built here. If that constructor threw, every
      // access raises TypeInitializationException instead of returning null.
      get { return descriptor; }
    }
    /// <summary>
    /// Written only by the static constructor and never reassigned afterwards, so all readers share
    /// one FileDescriptor instance.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The CLR runs a static constructor at most once and blocks other threads until it finishes,
    /// so concurrent first reads of Descriptor cannot build the descriptor twice.
    /// </summary>
    static PbSubIslandReflection() {
      // The serialized descriptor is split into string chunks and joined with string.Concat before
      // decoding. Convert.FromBase64String throws FormatException if the joined text is not valid
      // Base64, which would fail the whole type initialization.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChdQcm90by9QYlN1YklzbGFuZC5wcm90bxIEYXV0aCJrCg5QYlN1YklzbGFu",
            "ZERpYxIsCgREaWN0GAEgAygLMh4uYXV0aC5QYlN1YklzbGFuZERpYy5EaWN0",
            "RW50cnkaKwoJRGljdEVudHJ5EgsKA2tleRgBIAEoCRINCgV2YWx1ZRgCIAEo",
            "AzoCOAEiigEKEVBiU3ViSXNsYW5kVW5sb2NrEjEKBUluZm9zGAEgAygLMiIu",
            "YXV0aC5QYlN1YklzbGFuZFVubG9jay5JbmZvc0VudHJ5GkIKCkluZm9zRW50",
            "cnkSCwoDa2V5GAEgASgFEiMKBXZhbHVlGAIgASgLMhQuYXV0aC5QYlN1Yklz",
            "bGFuZERpYzoCOAEiNQoWUGJTdWJJc2xhbmRBdXRvUHJvZHVjZRIKCgJJRBgB",
            "IAEoCRIPCgdFbmRUaW1lGAIgASgDIlYKElBiU3ViSXNsYW5kU3BlY2lhbBIK",
            "CgJJRBgBIAEoCRITCgtIYXNDdXRDb3VudBgCIAEoBRIOCgZEYXRhSUQYAyAB",
            "KAUSDwoHRW5kVGltZRgEIAEoAyJWChJQYlN1YklzbGFuZFByb2R1Y2USDgoG",
            "UmV3YXJkGAEgASgFEg4KBkFtb3VudBgCIAEoBRIPCgdFbmRUaW1lGAMgASgD",
            "Eg8KB0J1aWxkSUQYBCABKAkiMAoPUGJTdWJJc2xhbmRIZXJvEgsKA3BvcxgB",
            "IAEoCRIQCghyb3RhdGlvbhgCIAEoCSItCg9QYlN1YklzbGFuZE1pc2MSCwoD",
            "S2V5GAEgASgJEg0KBVZhbHVlGAIgASgJIi4KD1BiU3ViSXNsYW5kUHJvcBIP",
            "CgdFbmRUaW1lGAEgASgDEgoKAklEGAIgASgFIpkBCg5QYlN1YklzbGFuZE5w",
            "YxIKCgJJRBgBIAEoBRIQCghSb3RhdGlvbhgCIAEoCRINCgVBbmdyeRgDIAEo",
            "BRILCgNQb3MYBCABKAkSEQoJQ2FuQXR0YWNrGAUgASgIEhQKDFNhdGlzZmFj",
            "dGlvbhgGIAEoBRIkCgZCdWJibGUYByABKAsyFC5hdXRoLlBiU3ViTnBjQnVi",
            "YmxlIloKE1BiU3ViSXNsYW5kTWVyY2hhbnQSDgoGSXRlbUlEGAEgASgFEhMK",
            "C1Jlc3Bhd25UaW1lGAIgASgDEhEKCUlzU2hvd2luZxgDIAEoCBILCgNQb3MY",
            "BCABKAkiLgoTUGJTdWJJbmxhbmRUYXNrUHJvcBILCgNQb3MYASABKAkSCgoC",
            "SUQYAiABKAUiLgoMUGJTdWJCYWdQcm9wEg4KBkl0ZW1JZBgBIAEoBRIOCgZB",
            "bW91bnQYAiABKAUiKQoMUGJTdWJCb25maXJlEgoKAklkGAEgASgJEg0KBUxl",
            "dmVsGAIgASgFIi4KDlBiU3ViTnBjQnViYmxlEgwKBHR5cGUYASABKAUSDgoG",
            "aXRlbUlkGAIgASgFIlcKEFBiU3ViSXNsYW5kU2hlbGwSDgoGSXRlbUlEGAEg",
            "ASgFEhMKC1Jlc3Bhd25UaW1lGAIgASgDEhEKCUlzU2hvd2luZxgDIAEoCBIL",
            "CgNQb3MYBCABKAkiLQoPUGJTdWJBZFRyZWFzdXJlEgoKAklkGAEgASgJEg4K",
            "BkFtb3VudBgCIAEoBSLKBwoLUGJTdWJJc2xhbmQSJwoGVW5sb2NrGAEgASgL",
            "MhcuYXV0aC5QYlN1YklzbGFuZFVubG9jaxIvCgdVcGdyYWRlGAIgAygLMh4u",
            "YXV0aC5QYlN1YklzbGFuZC5VcGdyYWRlRW50cnkSMQoLQXV0b1Byb2R1Y2UY",
            "AyADKAsyHC5hdXRoLlBiU3ViSXNsYW5kQXV0b1Byb2R1Y2USKQoET3BlbhgE",
            "IAMoCzIbLmF1dGguUGJTdWJJc2xhbmQuT3BlbkVudHJ5Ei0KC1NwZWNpYWxJ",
            "bmZvGAUgAygLMhguYXV0aC5QYlN1YklzbGFuZFNwZWNpYWwSKQoHUHJvZHVj",
            "ZRgGIAMoCzIYLmF1dGguUGJTdWJJc2xhbmRQcm9kdWNlEiMKBEhlcm8YByAB",
            "KAsyFS5hdXRoLlBiU3ViSXNsYW5kSGVybxINCgVDbG91ZBgIIAMoCRIjCgRN",
            "aXNjGAkgAygLMhUuYXV0aC5QYlN1YklzbGFuZE1pc2MSKQoEUHJvcBgKIAMo",
            "CzIbLmF1dGguUGJTdWJJc2xhbmQuUHJvcEVudHJ5EiEKA05wYxgLIAMoCzIU",
            "LmF1dGguUGJTdWJJc2xhbmROcGMSFgoOVW5sb2NrZWRBcmVhSWQYDCABKAUS",
            "KwoITWVyY2hhbnQYDSADKAsyGS5hdXRoLlBiU3ViSXNsYW5kTWVyY2hhbnQS",
            "GAoQRmlyc3RQcm9kdWNlRG9uZRgOIAEoCBIVCg1VbmxvY2tlZFN0YWdlGA8g",
            "ASgFEisKCFRhc2tQcm9wGBAgAygLMhkuYXV0aC5QYlN1YklubGFuZFRhc2tQ",
            "cm9wEgsKA1RhZxgRIAEoBRImCgpTdWJCYWdQcm9wGBIgAygLMhIuYXV0aC5Q",
            "YlN1YkJhZ1Byb3ASIwoHQm9uZmlyZRgTIAEoCzISLmF1dGguUGJTdWJCb25m",
            "aXJlEiUKBVNoZWxsGBQgAygLMhYuYXV0aC5QYlN1YklzbGFuZFNoZWxsEikK",
            "CkFkVHJlYXN1cmUYFSADKAsyFS5hdXRoLlBiU3ViQWRUcmVhc3VyZRISCgpD",
            "YW1lcmFTaXplGBYgASgCGi4KDFVwZ3JhZGVFbnRyeRILCgNrZXkYASABKAkS",
            "DQoFdmFsdWUYAiABKAU6AjgBGisKCU9wZW5FbnRyeRILCgNrZXkYASABKAkS",
            "DQoFdmFsdWUYAiABKAU6AjgBGkIKCVByb3BFbnRyeRILCgNrZXkYASABKAkS",
            "JAoFdmFsdWUYAiABKAsyFS5hdXRoLlBiU3ViSXNsYW5kUHJvcDoCOAFCFwoI",
            "cHJvdG9idWZCC1BiU3ViSXNsYW5kYgZwcm90bzM="));
      // FromGeneratedCode parses the bytes and links them to the CLR types listed below. The empty
      // FileDescriptor array means this file is resolved without depending on any other
      // descriptor. The outer GeneratedClrTypeInfo passes null for enums and extensions and lists
      // one entry per top-level message. Entries are matched by position, so their order must
      // follow the message order inside the serialized bytes. Likewise, each property-name array
      // must follow its message's field order; for example, PbSubIslandAutoProduce lists ID then
      // EndTime. The three trailing nulls in each entry mean no oneofs, enums or extensions. The
      // last argument holds one slot per nested message. It is null when a message has no nested
      // types, and its slots are null where no CLR class is bound, as protobuf does for map entry
      // messages. PbSubIslandDic and PbSubIslandUnlock each reserve one such slot, and PbSubIsland
      // reserves three.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Auth.PbSubIslandDic), global::Auth.PbSubIslandDic.Parser, new[]{ "Dict" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { null, }),
            new pbr::GeneratedClrTypeInfo(typeof(global::Auth.PbSubIslandUnlock), global::Auth.PbSubIslandUnlock.Parser, new[]{ "Infos" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { null, }),
            new pbr::GeneratedClrTypeInfo(typeof(global::Auth.PbSubIslandAutoProduce), global::Auth.PbSubIslandAutoProduce.Parser, new[]{ "ID", "EndTime" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Auth.PbSubIslandSpecial), global::Auth.PbSubIslandSpecial.Parser, new[]{ "ID", "HasCutCount", "DataID", "EndTime" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Auth.PbSubIslandProduce), global::Auth.PbSubIslandProduce.Parser, new[]{ "Reward", "Amount", "EndTime", "BuildID" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Auth.PbSubIslandHero), global::Auth.PbSubIslandHero.Parser, new[]{ "Pos", "Rotation" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Auth.PbSubIslandMisc), global::Auth.PbSubIslandMisc.Parser, new[]{ "Key", "Value" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Auth.PbSubIslandProp), global::Auth.PbSubIslandProp.Parser, new[]{ "EndTime", "ID" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Auth.PbSubIslandNpc), global::Auth.PbSubIslandNpc.Parser, new[]{ "ID", "Rotation", "Angry", "Pos", "CanAttack", "Satisfaction", "Bubble" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Auth.PbSubIslandMerchant), global::Auth.PbSubIslandMerchant.Parser, new[]{ "ItemID", "RespawnTime", "IsShowing", "Pos" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Auth.PbSubInlandTaskProp), global::Auth.PbSubInlandTaskProp.Parser, new[]{ "Pos", "ID" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Auth.PbSubBagProp), global::Auth.PbSubBagProp.Parser, new[]{ "ItemId", "Amount" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Auth.PbSubBonfire), global::Auth.PbSubBonfire.Parser, new[]{ "Id", "Level" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Auth.PbSubNpcBubble), global::Auth.PbSubNpcBubble.Parser, new[]{ "Type", "ItemId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Auth.PbSubIslandShell), global::Auth.PbSubIslandShell.Parser, new[]{ "ItemID", "RespawnTime", "IsShowing", "Pos" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Auth.PbSubAdTreasure), global::Auth.PbSubAdTreasure.Parser, new[]{ "Id", "Amount" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Auth.PbSubIsland), global::Auth.PbSubIsland.Parser, new[]{ "Unlock", "Upgrade", "AutoProduce", "Open", "SpecialInfo", "Produce", "Hero", "Cloud", "Misc", "Prop", "Npc", "UnlockedAreaId", "Merchant", "FirstProduceDone", "UnlockedStage", "TaskProp", "Tag", "SubBagProp", "Bonfire", "Shell", "AdTreasure", "CameraSize" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { null, null, null, })
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
