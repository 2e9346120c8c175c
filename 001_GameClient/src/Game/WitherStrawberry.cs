/*
 * Withered strawberry plant; all of its behavior comes from BaseWitheredPlant.
 */
namespace Game
{
    public class WitherStrawberry : BaseWitheredPlant
    {
 

    }
}
