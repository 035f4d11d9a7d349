/*
 * Static helpers that set a question count on simulator result details and return the details
 * reference typed as object.
 */
using Garlarel.SDK.Models;

namespace Garlarel.Mobile.Views
{
    public partial class SimulatorResultPage
    {
        private sealed partial class ResultDetailsHelper
        {
            private static void SetNumberOfQuestions(SimulatorResultDetailsDto details, int numberOfQuestions)
            {
                // Null details are ignored, so no exception is thrown.
                if (details != null)
                {
                    details.NbrOfQuestions = numberOfQuestions;
                }
            }

            /// <summary>
            /// A null argument is returned as null.
            /// </summary>
            private static object AsObject(SimulatorResultDetailsDto details)
            {
                return details;
            }
        }
    }
}
