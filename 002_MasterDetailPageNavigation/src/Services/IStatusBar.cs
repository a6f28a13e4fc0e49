/*
 * Platform service contract for hiding and showing the device status bar.
 */
namespace MasterDetailPageNavigation.Services
{
    public interface IStatusBar
    {
        void HideStatusBar();
        void ShowStatusBar();
    }
}
