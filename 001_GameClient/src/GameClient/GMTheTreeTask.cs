/*
 * Declares an empty GMTheTreeTask class, with no members at all.
 */
namespace GameClient
{
    public class GMTheTreeTask
    {
    }
}
