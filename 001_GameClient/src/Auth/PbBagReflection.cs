/*
 * Builds, once and on first use, the descriptor for the PbBag schema file and ties its two message
 * types, PbBagInfo and PbBag, to their classes, parsers and property names. PbBagInfo.Descriptor
 * reads entry 0 of this file's message list.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Auth {

  /// <summary>Holder for reflection information generated from Proto/PbBag.proto</summary>
  public static class PbBagReflection {

    #region Descriptor
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    static pbr::FileDescriptor descriptor;

    /// <summary>
    /// A C# static constructor runs once, before the first access to any static member, so
    /// descriptor is set before Descriptor returns it.
    /// </summary>
    static PbBagReflection() {
      // The serialized schema is stored as base64 text and decoded to bytes here.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
              "ChFQcm90by9QYkJhZy5wcm90bxIEYXV0aCI2CglQYkJhZ0luZm8SDgoGQW1v",
              "dW50GAEgASgDEgsKA0FkZBgCIAEoBRIMCgRUaW1lGAMgASgDIm0KBVBiQmFn",
              "EiUKBUluZm9zGAEgAygLMhYuYXV0aC5QYkJhZy5JbmZvc0VudHJ5Gj0KCklu",
              "Zm9zRW50cnkSCwoDa2V5GAEgASgJEh4KBXZhbHVlGAIgASgLMg8uYXV0aC5Q",
              "YkJhZ0luZm86AjgBQhEKCHByb3RvYnVmQgVQYkJhZ2IGcHJvdG8z"));
      // The empty array means this schema imports no other schema file. PbBag's one-element
      // nested-type array holds null, and PbBagInfo's position as the first entry is what its
      // Descriptor index relies on.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Auth.PbBagInfo), global::Auth.PbBagInfo.Parser, new[]{ "Amount", "Add", "Time" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Auth.PbBag), global::Auth.PbBag.Parser, new[]{ "Infos" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { null, })
          }));
    }
    #endregion

  }

}

#endregion Designer generated code
