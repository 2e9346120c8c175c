/*
 * Holds an NPC bubble's type and item id. It can be built directly, from JSON or from a protobuf
 * message, and written back to either format. The JSON keys Type and ItemId are the same for
 * reading and writing, and a missing field reads as SubNpcBubbleType.Null or item 0.
 */
using Auth;
using XPlugin.Data.Json;

namespace Game
{
    public class NpcBubbleInfo
    {
        public SubNpcBubbleType type;
        public int itemId;


        public NpcBubbleInfo(SubNpcBubbleType _type, int _itemId)
        {
            type = _type;
            itemId = _itemId;
        }

        public NpcBubbleInfo(JObject json)
        {
            type = json["Type"].OptEnum<SubNpcBubbleType>(SubNpcBubbleType.Null);
            itemId = json["ItemId"].OptInt(0);
        }

        public NpcBubbleInfo(PbSubNpcBubble pb)
        {
            type = (SubNpcBubbleType) pb.Type;
            itemId = pb.ItemId;
        }

        public JObject ToJson()
        {
            return new JObject()
            {
                {"Type", (int) type},
                {"ItemId", itemId}
            };
        }

        public PbSubNpcBubble ToProtobuf()
        {
            return new PbSubNpcBubble()
            {
                Type = (int) type,
                ItemId = itemId,
            };
        }
    }
}
