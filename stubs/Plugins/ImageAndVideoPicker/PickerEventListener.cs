// Stand-in for the image and video picker plug-in's PickerEventListener: the events that answer a gallery request.
using System;
using UnityEngine;

namespace ImageAndVideoPicker
{
    public static class PickerEventListener
    {
        public static event Action<string, Texture2D, ImageOrientation> onImageLoad;
        public static event Action<string> onError;
        public static event Action onCancel;

        internal static void ImageLoaded(string path, Texture2D texture, ImageOrientation orientation)
        {
            if (onImageLoad != null) onImageLoad(path, texture, orientation);
        }

        internal static void Error(string error)
        {
            if (onError != null) onError(error);
        }

        internal static void Cancel()
        {
            if (onCancel != null) onCancel();
        }
    }
}
