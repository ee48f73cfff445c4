/*
 * Lists the severity levels passed to WSSystem.WriteLog, which logs each one by its name.
 */
namespace WSBUtility
{
    public enum LOG_LEVEL
    {
        ERROR
    }
}
