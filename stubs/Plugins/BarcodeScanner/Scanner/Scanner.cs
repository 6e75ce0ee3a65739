// Stand-in for the barcode scanner plug-in's Scanner: the code is typed on the device console as `scan CODE`.
using System;
using UnityEngine;

namespace BarcodeScanner.Scanner
{
    public class Scanner : IScanner
    {
        private static Scanner active;
        private static bool commandRegistered;

        public event EventHandler OnReady;

        public Webcam Camera { get; private set; }
        public ScannerSettings Settings { get; private set; }

        private bool ready;
        private Action<string, string> callback;
        private string pendingCode;

        public Scanner()
        {
            Settings = new ScannerSettings();
            Camera = new Webcam(Settings);
            active = this;
            if (!commandRegistered)
            {
                commandRegistered = true;
                DeviceConsole.Register("scan", OnScanCommand);
            }
        }

        /// <summary>
        /// Codes come from the console and not from camera frames; a code typed while no scan is
        /// running is dropped, not kept.
        /// </summary>
        private static void OnScanCommand(string code)
        {
            code = code == null ? string.Empty : code.Trim();
            if (active == null || active.callback == null || code.Length == 0)
            {
                Debug.Log("scan: no scan is running");
                return;
            }
            active.pendingCode = code;
        }

        /// <summary>
        /// The code type as a scanner names it, from the shape of the code.
        /// </summary>
        private static string CodeType(string code)
        {
            // The type is guessed from digits and length (13 digits gives EAN_13, any letter
            // CODE_128), unlike the plug-in, which reports the decoded format.
            bool digits = true;
            foreach (char c in code)
            {
                digits &= char.IsDigit(c);
            }
            if (digits && code.Length == 13)
            {
                return "EAN_13";
            }
            if (digits && code.Length == 12)
            {
                return "UPC_A";
            }
            if (digits && code.Length == 8)
            {
                return "EAN_8";
            }
            return "CODE_128";
        }

        public void Scan(Action<string, string> callback)
        {
            this.callback = callback;
            pendingCode = null;
        }

        public void Stop()
        {
            callback = null;
            pendingCode = null;
        }

        /// <summary>
        /// Reports ready once the camera plays, then hands a typed code to the scan callback.
        /// </summary>
        public void Update()
        {
            if (!ready && Camera.IsPlaying)
            {
                ready = true;
                if (OnReady != null)
                {
                    OnReady(this, EventArgs.Empty);
                }
            }
            if (pendingCode != null && callback != null)
            {
                string code = pendingCode;
                pendingCode = null;
                callback(CodeType(code), code);
            }
        }

        public void Destroy()
        {
            Stop();
            Camera.Stop();
            if (active == this)
            {
                active = null;
            }
        }
    }
}
