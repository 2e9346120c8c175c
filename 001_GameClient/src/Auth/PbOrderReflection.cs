/*
 * Builds and exposes the protobuf file descriptor for PbOrder.proto, which the PbOrderDict,
 * PbOrderInfo and PbOrder message classes use for reflection. The descriptor is decoded once, in
 * the static constructor, from an embedded serialized form, and then linked to those three types.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Auth {

  /// <summary>Holder for reflection information generated from Proto/PbOrder.proto</summary>
  public static partial class PbOrderReflection {
    #region Descriptor
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned only in the static constructor, which the runtime runs before the first read of
    /// Descriptor, so readers never see null.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    static PbOrderReflection() {
      // Joins the chunks and decodes them from Base64 into the serialized descriptor bytes; a
      // malformed string would throw here and leave the class unusable.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChNQcm90by9QYk9yZGVyLnByb3RvEgRhdXRoIikKC1BiT3JkZXJEaWN0EgoK",
            "AklEGAEgASgFEg4KBlVubG9jaxgCIAEoCCLbAQoLUGJPcmRlckluZm8SCwoD",
            "Q0lEGAEgASgFEhEKCUlmU3BlaWNhbBgCIAEoCBIPCgdJblF1ZXVlGAMgASgI",
            "Eg0KBVN0YXRlGAQgASgFEgsKA09JRBgFIAEoBRIQCghOZWVkVGltZRgGIAEo",
            "AhILCgNWSVAYByABKAgSEQoJU3RhcnRUaW1lGAggASgDEhIKCkZpbmlzaFRp",
            "bWUYCSABKAMSDwoHRW5kVGltZRgKIAEoAxIoCg1PcmRlckluZm9EaWN0GAsg",
            "AygLMhEuYXV0aC5QYk9yZGVyRGljdCJsCgdQYk9yZGVyEiUKCk9yZGVySW5m",
            "b3MYASADKAsyES5hdXRoLlBiT3JkZXJJbmZvEicKDFNwZWNpYWxPcmRlchgC",
            "IAEoCzIRLmF1dGguUGJPcmRlckluZm8SEQoJVW5sb2NrTnVtGAMgASgFQhMK",
            "CHByb3RvYnVmQgdQYk9yZGVyYgZwcm90bzM="));
      // An empty dependency array means this descriptor links to no other files. The three type
      // entries must follow the order of the messages in the descriptor, and each name array must
      // follow field order; if either is out of step, descriptor fields bind to the wrong
      // properties.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Auth.PbOrderDict), global::Auth.PbOrderDict.Parser, new[]{ "ID", "Unlock" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Auth.PbOrderInfo), global::Auth.PbOrderInfo.Parser, new[]{ "CID", "IfSpeical", "InQueue", "State", "OID", "NeedTime", "VIP", "StartTime", "FinishTime", "EndTime", "OrderInfoDict" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Auth.PbOrder), global::Auth.PbOrder.Parser, new[]{ "OrderInfos", "SpecialOrder", "UnlockNum" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
