/*
 * Builds, once per process, the file descriptor for the sprite map messages. It does this from
 * embedded serialised descriptor bytes and binds that descriptor to the PbSpriteMapInfo and
 * PbSpriteMap classes.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;

namespace Auth {

  /// <summary>Holder for reflection information of the sprite map messages</summary>
  public static class PbSpriteMapReflection {

    #region Descriptor
    /// <summary>File descriptor of the sprite map messages</summary>
    public static pbr::FileDescriptor Descriptor {
      // Set by the static constructor, which the runtime runs before the first access.
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    static PbSpriteMapReflection() {
      // The descriptor bytes are stored as Base64 text split over several literals and joined
      // before decoding.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChdQcm90by9QYlNwcml0ZU1hcC5wcm90bxIEYXV0aCIvCg9QYlNwcml0ZU1h",
            "cEluZm8SDAoET3BlbhgBIAEoCBIOCgZSZXdhcmQYAiABKAgifwoLUGJTcHJp",
            "dGVNYXASKwoFSW5mb3MYASADKAsyHC5hdXRoLlBiU3ByaXRlTWFwLkluZm9z",
            "RW50cnkaQwoKSW5mb3NFbnRyeRILCgNrZXkYASABKAkSJAoFdmFsdWUYAiAB",
            "KAsyFS5hdXRoLlBiU3ByaXRlTWFwSW5mbzoCOAFCFwoIcHJvdG9idWZCC1Bi",
            "U3ByaXRlTWFwYgZwcm90bzM="));
      // The empty array means this descriptor depends on no other files. The property names given
      // must match the message fields in order. The single null nested-type slot under PbSpriteMap
      // has no class of its own.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Auth.PbSpriteMapInfo), global::Auth.PbSpriteMapInfo.Parser, new[]{ "Open", "Reward" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Auth.PbSpriteMap), global::Auth.PbSpriteMap.Parser, new[]{ "Infos" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { null, })
          }));
    }
    #endregion

  }

}

#endregion Designer generated code
