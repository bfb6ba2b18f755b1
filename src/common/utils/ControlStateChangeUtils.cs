using System.Windows;

namespace ValriRa.common.utils
{
    public class ControlStateChangeUtils
    {
    }
}
