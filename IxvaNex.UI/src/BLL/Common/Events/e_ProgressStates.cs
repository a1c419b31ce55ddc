/*
 * Lists six progress states, from Starting through Error to Completed.
 */
namespace BLL.Common.Events
{
    public enum e_ProgressStates
    {
        Starting,
        Preparing,
        Erasing,
        Canceling,
        Error,
        Completed
    }
}
