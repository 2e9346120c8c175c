/*
 * Declares an empty GMItem class; it defines no members.
 */
namespace GameClient
{
    public class GMItem
    {
    }
}
