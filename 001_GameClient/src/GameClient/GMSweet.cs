/*
 * Declares an empty GMSweet class; it holds no members.
 */
namespace GameClient
{
    public class GMSweet
    {
    }
}
