// Stand-in for the barcode scanner plug-in's IScanner: a camera that decodes barcodes.
using System;

namespace BarcodeScanner
{
    public interface IScanner
    {
        event EventHandler OnReady;

        Webcam Camera { get; }
        ScannerSettings Settings { get; }

        void Scan(Action<string, string> callback);
        void Stop();
        void Update();
        void Destroy();
    }
}
