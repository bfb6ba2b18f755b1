using System.Windows.Controls.Primitives;

namespace ValriRa.customize
{
    /// <summary>
    /// The project's a popup, used by the XAML under the customize: prefix; it adds no members.
    /// </summary>
    public class ByPopup : Popup
    {
    }
}
