/*
 * Withered tomato plant; all of its behavior comes from BaseWitheredPlant.
 */
namespace Game
{
    public class WitherTomato : BaseWitheredPlant
    {

    }
}
