/*
 * Marker for the parameter object a screen receives in Init; each implementation carries its own
 * data.
 */
namespace UI
{
    public interface IViewInfo
    {
    }
}
