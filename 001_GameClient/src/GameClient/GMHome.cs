/*
 * Declares an empty GMHome class, with no members at all.
 */
namespace GameClient
{
    public class GMHome
    {
    }
}
