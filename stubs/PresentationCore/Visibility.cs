// Stand-in for WPF's System.Windows.Visibility (PresentationCore), which does not run here.
// It holds only the enum that ThirdPartyApp.IsVisible uses.
namespace System.Windows
{
    public enum Visibility
    {
        Visible = 0,
        Hidden = 1,
        Collapsed = 2
    }
}
