/*
 * Named values for an element's state mode: default, memory or persist.
 */
namespace NorbeTo
{
    public enum ElementStateMode
    {
        Default = 0,
        Memory = 1,
        Persist = 2,
    }
}
