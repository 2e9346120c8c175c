/*
 * Holds one task reward parsed from config: a type, an ID and an amount.
 */
namespace GameClient
{
    public class SubTaskReward
    {
        public int Type;
        public int ID;
        public int Amount;

        public SubTaskReward(int type, int id, int amount)
        {
            Type = type;
            ID = id;
            Amount = amount;
        }
    }
}
