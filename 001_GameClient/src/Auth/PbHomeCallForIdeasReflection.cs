/*
 * Builds, once, the descriptor for two messages, PbHomeCallForIdeasMapInfo and PbHomeCallForIdeas,
 * from embedded serialized bytes, and exposes it through Descriptor.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pbr = global::Google.Protobuf.Reflection;
namespace Auth {

  /// <summary>Holder for reflection information generated from Proto/PbHomeCallForIdeas.proto</summary>
  public static class PbHomeCallForIdeasReflection {
    #region Descriptor
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The static constructor runs before the first access, so Descriptor is already built for any
    /// reader.
    /// </summary>
    static PbHomeCallForIdeasReflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Ch5Qcm90by9QYkhvbWVDYWxsRm9ySWRlYXMucHJvdG8SBGF1dGgiZQoZUGJI",
            "b21lQ2FsbEZvcklkZWFzTWFwSW5mbxINCgVMZXZlbBgBIAEoBRIPCgdTdGFy",
            "TnVtGAIgASgFEhQKDFJlY2VpdmVDb3VudBgDIAEoBRISCgpUb3RhbFNjb3Jl",
            "GAQgASgFIloKElBiSG9tZUNhbGxGb3JJZGVhcxIxCghNYXBJbmZvcxgBIAMo",
            "CzIfLmF1dGguUGJIb21lQ2FsbEZvcklkZWFzTWFwSW5mbxIRCgltYXBSZXdh",
            "cmQYAiADKAlCHgoIcHJvdG9idWZCElBiSG9tZUNhbGxGb3JJZGVhc2IGcHJv",
            "dG8z"));
      // The descriptor has no dependency files. Each message is paired with its CLR type, its
      // parser and its property names, and those names must match the messages' fields.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Auth.PbHomeCallForIdeasMapInfo), global::Auth.PbHomeCallForIdeasMapInfo.Parser, new[]{ "Level", "StarNum", "ReceiveCount", "TotalScore" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Auth.PbHomeCallForIdeas), global::Auth.PbHomeCallForIdeas.Parser, new[]{ "MapInfos", "MapReward" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
