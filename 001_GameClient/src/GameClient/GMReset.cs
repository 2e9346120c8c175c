/*
 * Declares an empty GMReset class with no fields or methods.
 */
namespace GameClient
{
    public class GMReset
    {
    }
}
