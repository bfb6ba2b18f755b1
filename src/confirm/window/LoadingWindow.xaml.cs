using System.ComponentModel;
using System.Windows;

namespace ValriRa.confirm.window;

public partial class LoadingWindow
{
    /// <summary>
    /// 获得窗口对象
    /// </summary>
    public static LoadingWindow? Current;

    public LoadingWindow()
    {
        #region 关闭可能存在的单例窗口
        if (Current != null)
            Current.Close();
        #endregion

        InitializeComponent();

        Current = this;
    }

    public new void Hide()
    {
        // Hide before clearing Owner, so the window is no longer visible when it is detached from
        // its owner window.
        base.Hide();
        Owner = null;
    }

    /// <summary>
    /// The program makes the one loading window here, once at start; later calls keep it.
    /// </summary>
    public static void Create()
    {
        if (Current == null)
            new LoadingWindow();
    }

    /// <summary>
    /// Kept for the whole run: closing only hides it, so Current stays usable.
    /// </summary>
    public new void Close()
    {
        Hide();
    }

    private void Window_OnClosing(object sender, CancelEventArgs e)
    {
        // Alt+F4 hides it too; an application shutdown closes it regardless of Cancel.
        e.Cancel = true;
        Hide();
    }

    public void Show(Window owner)
    {
        Owner = owner;
        base.Show();
    }
}
