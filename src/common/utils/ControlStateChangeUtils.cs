/*
 * Declares an empty class that has no members or behavior.
 */
namespace ValriRa.common.utils
{
    public class ControlStateChangeUtils
    {
    }
}
