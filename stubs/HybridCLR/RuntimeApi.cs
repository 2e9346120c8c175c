// Stand-in for HybridCLR's runtime API (outside library, not served by NuGet): RuntimeApi.LoadMetadataForAOTAssembly,
// HomologousImageMode, LoadImageErrorCode. The runtime here is a full .NET one that needs no AOT metadata,
// so loading answers OK without reading the bytes.
namespace HybridCLR
{
    public enum HomologousImageMode { SuperSet }

    public enum LoadImageErrorCode { OK = 0 }

    public static class RuntimeApi
    {
        public static LoadImageErrorCode LoadMetadataForAOTAssembly(byte[] dllBytes, HomologousImageMode mode)
        {
            return LoadImageErrorCode.OK;
        }
    }
}
