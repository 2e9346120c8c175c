/*
 * Builds the protobuf file descriptor for the terrain building messages and exposes it through
 * Descriptor, so that reflection over PbBuilding, PbBuildingOrder, PbBuildingProcess and
 * PbTerrainBuilding works. The static constructor decodes an embedded serialized descriptor, then
 * binds each message's CLR type, parser and property names to it. Descriptor returns that cached
 * object, and the runtime runs the static constructor before the first use of Descriptor.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Auth {

  /// <summary>Holder for reflection information generated from Proto/PbTerrainBuilding.proto</summary>
  public static partial class PbTerrainBuildingReflection {
    #region Descriptor
    /// <summary>File descriptor for Proto/PbTerrainBuilding.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the object built in the static constructor, which the runtime has already run by
      // the time this getter is first used.
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    static PbTerrainBuildingReflection() {
      // The pieces are joined in order and decoded from base64 into the serialized descriptor
      // bytes, so reordering or editing any piece breaks the decode.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Ch1Qcm90by9QYlRlcnJhaW5CdWlsZGluZy5wcm90bxIEYXV0aCKWAQoKUGJC",
            "dWlsZGluZxIKCgJJRBgBIAEoBRINCgVTdGF0ZRgCIAEoBRIMCgRzdGFyGAMg",
            "ASgFEhMKC01hdGVyaWFsTnVtGAQgASgFEg4KBlBTdGF0ZRgFIAEoBRIQCghs",
            "YXN0VGltZRgGIAEoAxIKCgJDRBgHIAEoAhILCgNWSVAYCCABKAgSDwoHUmV3",
            "YXJkcxgJIAMoBSJoCg9QYkJ1aWxkaW5nT3JkZXISDwoHT3JkZXJJRBgBIAEo",
            "BRITCgtSZXdhcmRJbmRleBgCIAEoBRIWCg5NYXRlcmlhbERhdGFJRBgDIAMo",
            "BRIXCg9NYXRlcmlhbERhdGFOdW0YBCADKAUiVAoRUGJCdWlsZGluZ1Byb2Nl",
            "c3MSGAoQU3RhcnRQcm9jZXNzVGltZRgBIAEoAxIRCglQcm9jZXNzSUQYAiAD",
            "KAUSEgoKQnVpbGRpbmdJRBgDIAEoBSKAAgoRUGJUZXJyYWluQnVpbGRpbmcS",
            "IgoIQnVpbGRpbmcYASADKAsyEC5hdXRoLlBiQnVpbGRpbmcSGAoQU3BlY2lh",
            "bENoYXJhY3RlchgCIAEoCBIsCg1CdWlsZGluZ09yZGVyGAMgAygLMhUuYXV0",
            "aC5QYkJ1aWxkaW5nT3JkZXISEQoJQ29sbGVjdElEGAQgAygFEjAKD0J1aWxk",
            "aW5nUHJvY2VzcxgFIAMoCzIXLmF1dGguUGJCdWlsZGluZ1Byb2Nlc3MSGwoT",
            "UmVmcmVzaE9yZGVyQURDb3VudBgGIAEoBRIdChVQcm9jZXNzU3BlZWRVcEFE",
            "Q291bnQYByABKAVCHQoIcHJvdG9idWZCEVBiVGVycmFpbkJ1aWxkaW5nYgZw",
            "cm90bzM="));
      // No dependency descriptors are passed. The nested type infos are matched to the file's
      // messages by position, and each name array lists the generated properties to bind, in field
      // order.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Auth.PbBuilding), global::Auth.PbBuilding.Parser, new[]{ "ID", "State", "Star", "MaterialNum", "PState", "LastTime", "CD", "VIP", "Rewards" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Auth.PbBuildingOrder), global::Auth.PbBuildingOrder.Parser, new[]{ "OrderID", "RewardIndex", "MaterialDataID", "MaterialDataNum" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Auth.PbBuildingProcess), global::Auth.PbBuildingProcess.Parser, new[]{ "StartProcessTime", "ProcessID", "BuildingID" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Auth.PbTerrainBuilding), global::Auth.PbTerrainBuilding.Parser, new[]{ "Building", "SpecialCharacter", "BuildingOrder", "CollectID", "BuildingProcess", "RefreshOrderADCount", "ProcessSpeedUpADCount" }, null, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
