/*
 * Withered candy plant; all of its behavior comes from BaseWitheredPlant.
 */
namespace Game
{
    public class WitherCandy : BaseWitheredPlant
    {


    }
}
