/*
 * Carries whether an operation succeeded, as DeleteCard reports it.
 */
namespace WSBKernel
{
    public class WSResult
    {
        public bool Success;

        public WSResult(bool success)
        {
            Success = success;
        }
    }
}
