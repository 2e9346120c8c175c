/*
 * Declares an empty GMTask class with nothing inside it.
 */
namespace GameClient
{
    public class GMTask
    {
    }
}
