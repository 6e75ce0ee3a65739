// Stand-in for UnityEngine.WebCamTexture: lists one camera; the barcode camera stand-in takes codes from the device console.
namespace UnityEngine
{
    public struct WebCamDevice
    {
        public string name
        {
            get { return "Camera"; }
        }
    }

    public class WebCamTexture : Texture
    {
        public static WebCamDevice[] devices
        {
            get { return new WebCamDevice[1]; }
        }
    }
}
