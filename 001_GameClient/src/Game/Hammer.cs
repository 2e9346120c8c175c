/*
 * Goods type that adds no behavior of its own beyond BaseGoods.
 */
namespace Game
{
    public class Hammer : BaseGoods
    {

    }
}
