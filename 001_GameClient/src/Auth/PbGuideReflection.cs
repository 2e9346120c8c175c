/*
 * Builds the protobuf FileDescriptor for the PbGuideInfo and PbGuide message types once, in the
 * static constructor, and exposes it through Descriptor.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Auth {

  /// <summary>Holder for reflection information generated from Proto/PbGuide.proto</summary>
  public static class PbGuideReflection {

    #region Descriptor
    /// <summary>
    /// The static constructor runs before the first read, so the value is set by the time callers
    /// see it.
    /// </summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    static PbGuideReflection() {
      // The Base64 text is turned into the serialized descriptor bytes, which FromGeneratedCode
      // combines with no dependency files and the CLR types, parsers and property names listed
      // below.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChNQcm90by9QYkd1aWRlLnByb3RvEgRhdXRoIkcKC1BiR3VpZGVJbmZvEg0K",
            "BUluZGV4GAEgASgFEgwKBFN0ZXAYAiABKAUSDgoGQWN0aXZlGAMgASgIEgsK",
            "A0VuZBgEIAEoCCKGAQoHUGJHdWlkZRIpCgZHdWlkZXMYASADKAsyGS5hdXRo",
            "LlBiR3VpZGUuR3VpZGVzRW50cnkSDgoGRW5hYmxlGAIgASgIGkAKC0d1aWRl",
            "c0VudHJ5EgsKA2tleRgBIAEoCRIgCgV2YWx1ZRgCIAEoCzIRLmF1dGguUGJH",
            "dWlkZUluZm86AjgBQhMKCHByb3RvYnVmQgdQYkd1aWRlYgZwcm90bzM="));
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Auth.PbGuideInfo), global::Auth.PbGuideInfo.Parser, new[]{ "Index", "Step", "Active", "End" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Auth.PbGuide), global::Auth.PbGuide.Parser, new[]{ "Guides", "Enable" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { null, })
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
