/*
 * Holds one sprite reference read from a table row: the constructor reads the ID, atlas name and
 * sprite name, and GetIcon asks AtlasManager for the sprite by those two names.
 */
using UnityEngine;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;

namespace GameClient
{
    public class IconData
    {
        public int ID;
        public string AtlasName = "";
        public string spriteName = "";

        public IconData(JsonLiteDB.TableReader reader)
        {
            this.ID = reader["ID"].OptInt();
            var atlasNameJToken = reader["AtlasName"];
            // A name may be stored as text or as a number; a number becomes its decimal string,
            // and any other kind keeps the empty-string default.
            if (atlasNameJToken.IsString)
            {
                this.AtlasName = atlasNameJToken.AsString();
            }
            else if (atlasNameJToken.IsNumber)
            {
                this.AtlasName = atlasNameJToken.AsInt().ToString();
            }

            var spriteNameJToken = reader["Name"];
            if (spriteNameJToken.IsString)
            {
                this.spriteName = spriteNameJToken.AsString();
            }
            else if (spriteNameJToken.IsNumber)
            {
                this.spriteName = spriteNameJToken.AsInt().ToString();
            }
        }

        public Sprite GetIcon()
        {
            return AtlasManager.GetSprite(this.AtlasName, spriteName);
        }
    }
}
