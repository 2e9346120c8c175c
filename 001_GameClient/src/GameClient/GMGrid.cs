/*
 * Declares an empty GMGrid class; it holds no members.
 */
namespace GameClient
{
    public class GMGrid
    {
    }
}
