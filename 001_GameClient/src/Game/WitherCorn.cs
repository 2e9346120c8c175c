/*
 * Withered corn plant; all of its behavior comes from BaseWitheredPlant.
 */
namespace Game
{
    public class WitherCorn : BaseWitheredPlant
    {
 

    }
}
