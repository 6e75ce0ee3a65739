// Stand-in for the image and video picker plug-in's ImageOrientation: how the picked photo was taken (the turn its pixels need).
namespace ImageAndVideoPicker
{
    public enum ImageOrientation
    {
        Unknown,
        Portrait,
        LandscapeLeft,
        LandscapeRight,
        PortraitMirrored,
        LandscapeMirrored,
        LandscapeLeftMirrored,
        LandscapeRightMirrored
    }
}
