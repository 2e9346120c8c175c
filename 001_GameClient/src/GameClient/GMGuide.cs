/*
 * Declares an empty GMGuide class with nothing inside it.
 */
namespace GameClient
{
    public class GMGuide
    {
    }
}
