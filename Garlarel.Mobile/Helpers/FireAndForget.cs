/*
 * Lets a caller start a task without awaiting it: the async void extensions await the task and
 * hand any exception to an error handler instead of letting it escape.
 */
using System;
using System.Threading.Tasks;

namespace Garlarel.Mobile.Helpers
{
    public interface IErrorHandler
    {
        void HandleError(Exception ex);
    }
    
    public static class FireAndForgetTaskExtensions
    {
        public static async void FireAndForgetSafeAsync(this Task task, IErrorHandler handler = null)
        {
            try
            {
                await task;
            }
            catch (Exception ex)
            {
                // With no handler given, the exception is swallowed.
                handler?.HandleError(ex);
               
            }
        }

        public static async void FireAndForgetSafeAsync(this Task task, Action<Exception> errorHandler)
        {
            try
            {
                await task;
            }
            catch (Exception ex)
            {
                errorHandler(ex);
            }
        }
    }
}
