#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Auth {

  /// <summary>Holder for reflection information generated from Proto/PbGame.proto</summary>
  public static class PbGameReflection {

    #region Descriptor
    /// <summary>File descriptor for Proto/PbGame.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // The first access runs the static constructor, so the value is already built when it is
      // returned.
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    static PbGameReflection() {
      // The pieces are joined before decoding, so a change to any chunk corrupts the whole
      // descriptor. The resulting exception escapes the static constructor and surfaces as
      // TypeInitializationException on first use of this class.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChJQcm90by9QYkdhbWUucHJvdG8SBGF1dGgingMKBlBiR2FtZRIMCgROb0FE",
            "GAEgASgIEhMKC0ZpcnN0UHJhaXNlGAIgASgIEhUKDUFscmVhZHlQcmFpc2UY",
            "AyABKAgSEQoJTmV3UGxheWVyGAQgASgIEg0KBU11c2ljGAUgASgIEg0KBUZp",
            "bGxYGAYgASgIEg0KBVNvdW5kGAcgASgIEg8KB0NvbGxlY3QYCCABKAgSEAoI",
            "RnJ1aXRDb2wYCSABKAgSEQoJRmlyc3RUaW1lGAogASgDEgwKBERhdGUYCyAB",
            "KAUSEAoIVG9kYXlFbmQYDCABKAMSFgoOUGxheWVyRGF5c1JlYWwYDSABKAUS",
            "EgoKSXNUb3RhbERheRgOIAEoCBIZChFTd2VldEFjdE9wZW5UaW1lcxgPIAEo",
            "AxIZChFTd2VldEFjdEZpcnN0VGltZRgQIAEoAxIWCg5Td2VldEFjdElzT3Bl",
            "bhgRIAEoCBIeChZTd2VldEFjdEZyaXN0RW50ZXJBdWdlGBIgASgIEhIKCkNh",
            "bWVyYVNpemUYEyABKAISFgoOTWVyZ2VHaWZ0U2hvd24YFCADKAVCEgoIcHJv",
            "dG9idWZCBlBiR2FtZWIGcHJvdG8z"));
      // The empty array declares no imported files. The property-name list must follow the
      // descriptor's field order, and the nulls after it supply no further type details.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Auth.PbGame), global::Auth.PbGame.Parser, new[]{ "NoAD", "FirstPraise", "AlreadyPraise", "NewPlayer", "Music", "FillX", "Sound", "Collect", "FruitCol", "FirstTime", "Date", "TodayEnd", "PlayerDaysReal", "IsTotalDay", "SweetActOpenTimes", "SweetActFirstTime", "SweetActIsOpen", "SweetActFristEnterAuge", "CameraSize", "MergeGiftShown" }, null, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code
