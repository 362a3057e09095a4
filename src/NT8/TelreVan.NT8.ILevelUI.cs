/*
 * Read-write alert settings for a level: event, direction, alarm text, rearm flag and interval,
 * and sound file.
 */
namespace TelreVan.NT8
{
    public interface ILevelUI
    {
        AlertEvent __Event { get; set; }
        LevelDirection __Direction { get; set; }
        string __Alarmed { get; set; }
        bool __UseAlert { get; set; }
        bool __Rearm { get; set; }
        int __RearmInterval { get; set; }
        string __SoundFile { get; set; }
    }
}
