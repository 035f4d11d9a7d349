/*
 * Lists the two chat modes: Conversation and Ask2Errors.
 */
namespace Garlarel.Mobile.ViewModels
{
    public enum ChatType
    {
        Conversation,
        Ask2Errors
    }
}
