// Stand-in for the image and video picker plug-in's AndroidPicker: the gallery is the device console. `pick FILE [ORIENTATION]`
// answers with that PNG file (the orientation the photo was taken in, default Unknown); `pick` alone cancels.
using System;
using System.IO;
using UnityEngine;

namespace ImageAndVideoPicker
{
    public static class AndroidPicker
    {
        private static bool browsing;
        private static bool commandRegistered;

        public static void BrowseImage()
        {
            if (!commandRegistered)
            {
                commandRegistered = true;
                DeviceConsole.Register("pick", OnPickCommand);
            }
            browsing = true;
            Debug.Log("Gallery open: answer with `pick FILE [ORIENTATION]`, or `pick` to cancel");
        }

        private static void OnPickCommand(string argument)
        {
            if (!browsing)
            {
                Debug.Log("pick: the gallery is not open");
                return;
            }
            browsing = false;
            string path = argument.Trim();
            if (path.Length == 0)
            {
                PickerEventListener.Cancel();
                return;
            }
            ImageOrientation orientation = ImageOrientation.Unknown;
            int space = path.LastIndexOf(' ');
            if (space > 0 && Enum.TryParse(path.Substring(space + 1), true, out orientation))
            {
                path = path.Substring(0, space).Trim();
            }
            Texture2D texture = new Texture2D(2, 2);
            if (!File.Exists(path) || !texture.LoadImage(File.ReadAllBytes(path)))
            {
                PickerEventListener.Error("Cannot read the image " + path);
                return;
            }
            PickerEventListener.ImageLoaded(Path.GetFullPath(path), texture, orientation);
        }
    }
}
