/*
 * Lists the two chat error kinds: no connection and server error.
 */
namespace Garlarel.Mobile.ViewModels
{
    public enum ChatErrorType
    {
        NoConnection,
        ServerError
    }
}
