// Stand-in for the barcode scanner plug-in's webcam: a blank picture of the requested size, upright.
using UnityEngine;

namespace BarcodeScanner
{
    public class Webcam
    {
        public Texture Texture { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public bool IsPlaying { get; private set; }

        public Webcam(ScannerSettings settings)
        {
            Width = settings.WebcamRequestedWidth;
            Height = settings.WebcamRequestedHeight;
        }

        public void Play()
        {
            if (Texture == null)
            {
                Texture = new Texture2D(Width, Height);
            }
            IsPlaying = true;
        }

        public void Stop()
        {
            IsPlaying = false;
        }

        /// <summary>
        /// Always zero here, unlike the plug-in's webcam, which follows the device camera's video
        /// rotation.
        /// </summary>
        public Vector3 GetEulerAngles()
        {
            return Vector3.zero;
        }

        public Vector3 GetScale()
        {
            return Vector3.one;
        }
    }
}
