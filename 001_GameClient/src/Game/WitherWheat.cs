/*
 * Withered wheat plant; all of its behavior comes from BaseWitheredPlant.
 */
namespace Game
{
    public class WitherWheat : BaseWitheredPlant
    {


    }
}
