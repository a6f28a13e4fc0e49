/*
 * Lets callers request an SMS send without referencing the messaging plugin.
 */
namespace MasterDetailPageNavigation.Utilities.Interfaces
{
    public interface IMessagingManager
    {
        bool SendSms(string cellPhone, string message);
    }
}
