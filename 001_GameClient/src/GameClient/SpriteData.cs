/*
 * Names a sprite by atlas and sprite name; the default constructor sets both to empty strings.
 */
namespace GameClient
{
    public class SpriteData
    {
       public string AtlasName;
       public string SpriteName;
        public SpriteData()
        {
            AtlasName = "";
            SpriteName = "";
        }
        public SpriteData(string atlasName, string spriteName)
        {
            AtlasName = atlasName;
            SpriteName = spriteName;
        }
    }
}
