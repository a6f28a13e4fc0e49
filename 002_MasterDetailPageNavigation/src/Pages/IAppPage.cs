/*
 * Contract for pages exposing a settable page name and title.
 */
namespace MasterDetailPageNavigation.Pages
{
    interface IAppPage
    {
        string pageName { get; set; }
        string pageTitle { get; set; }
    }
}
