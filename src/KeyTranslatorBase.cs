/*
 * Maps a KeyBase to a key object, which LevelsBaseMVC casts to Key.
 */
namespace TelreVan
{
    public abstract class KeyTranslatorBase
    {
        public abstract object ToWindowsKey(KeyBase key);
    }
}
