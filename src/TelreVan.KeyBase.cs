/*
 * Left and right variants of the Ctrl, Alt and Shift modifier keys.
 */
namespace TelreVan
{
    public enum KeyBase
    {
        LeftCtrl,
        RightCtrl,
        LeftAlt,
        RightAlt,
        LeftShift,
        RightShift
    }
}
