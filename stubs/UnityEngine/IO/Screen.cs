// Stand-in for UnityEngine.Screen: a fixed portrait phone screen of 1080x1920 pixels.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width
        {
            get { return 1080; }
        }

        public static int height
        {
            get { return 1920; }
        }

        public static Resolution currentResolution
        {
            get { return new Resolution { width = width, height = height }; }
        }
    }

    // Stand-in for UnityEngine.Resolution: a screen size.
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }
}
