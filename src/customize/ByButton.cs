using System.Windows.Controls;

namespace ValriRa.customize
{
    /// <summary>
    /// The project's a button, used by the XAML under the customize: prefix; it adds no members.
    /// </summary>
    public class ByButton : Button
    {
    }
}
