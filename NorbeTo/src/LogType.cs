/*
 * Logging levels, ordered from no logging through normal to extended.
 */
namespace NorbeTo
{
    public enum LogType
    {
        none = 0,
        normal = 1,
        extended = 2,
    }
}
