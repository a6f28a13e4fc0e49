/*
 * Declares numeric codes for photo and video media, starting at 1.
 */
using CarouselView.FormsPlugin.Abstractions;
using MasterDetailPageNavigation.Classes;
using MasterDetailPageNavigation.Pages;
using Xamarin.Forms;

namespace MasterDetailPageNavigation.Elements
{
    public enum MediaType
    {
        Photo = 1,
        Video = 2
    }
}
