/*
 * Tags that Log.LogI writes by name into each message prefix.
 */
namespace BRIVETO.Logging
{
    public enum LogTag
    {
        Test,
    }
}
