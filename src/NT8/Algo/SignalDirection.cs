/*
 * Signal direction and the logic for combining signals.
 */
namespace TelreVan.NT8.Algo
{
    public enum SignalDirection
    {
        None = 0,
        Long = 1,
        Short = 2,
        /// <summary>
        /// The value 3 equals Long | Short, although there is no Flags attribute.
        /// </summary>
        Any = 3
    }

    public enum SignalLogic
    {
        And = 0,
        Or = 1
    }
}
