/// <summary>
/// Has only a private constructor, so no instance can be created.
/// </summary>
internal class Bootstrap
{
    private Bootstrap()
    {
    }
}
