using QRCoder;
using UnityEngine;

namespace XPlugin.QR
{
    /// <summary>
    /// Draws text as a QR code: QRCoder encodes it at error correction level M (with its 4-module
    /// quiet zone); each module is drawn 8 pixels square.
    /// </summary>
    public static class QRGenerator
    {
        private const int ModulePixels = 8;

        public static Texture2D EncodeString(string text, Color dark, Color light)
        {
            using (QRCodeData code = QRCodeGenerator.GenerateQrCode(text ?? "", QRCodeGenerator.ECCLevel.M))
            {
                var modules = code.ModuleMatrix;
                int n = modules.Count;
                int size = n * ModulePixels;
                var colors = new Color[size * size];
                for (int y = 0; y < size; y++)
                {
                    var row = modules[y / ModulePixels];
                    for (int x = 0; x < size; x++)
                    {
                        // Texture rows run bottom-up, so the code's first row is the texture's last.
                        colors[(size - 1 - y) * size + x] = row[x / ModulePixels] ? dark : light;
                    }
                }

                var texture = new Texture2D(size, size, TextureFormat.ARGB32, false);
                texture.SetPixels(colors);
                texture.Apply();
                return texture;
            }
        }
    }
}
