// Stand-in for the barcode scanner plug-in's ScannerSettings: the requested camera size.
namespace BarcodeScanner
{
    public class ScannerSettings
    {
        public int WebcamRequestedWidth = 512;
        public int WebcamRequestedHeight = 512;
    }
}
