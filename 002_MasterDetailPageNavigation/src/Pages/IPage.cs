/*
 * Contract for pages that can be asked to reload their content.
 */
namespace MasterDetailPageNavigation.Pages
{
    interface IPage
    {
        void Reload();
    }
}
