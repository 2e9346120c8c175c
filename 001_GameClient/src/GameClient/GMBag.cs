/*
 * Declares an empty GMBag class with no fields or methods.
 */
namespace GameClient
{
    public class GMBag
    {
    }
}
