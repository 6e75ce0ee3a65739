// Stand-in for UnityEngine.SystemInfo: the device's description, from the machine the stand-in runs on; no graphics device.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceModel
        {
            get { return Environment.MachineName; }
        }

        public static string operatingSystem
        {
            get { return RuntimeInformation.OSDescription; }
        }

        public static string processorType
        {
            get { return RuntimeInformation.ProcessArchitecture.ToString(); }
        }

        public static int processorCount
        {
            get { return Environment.ProcessorCount; }
        }

        public static int systemMemorySize
        {
            get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
        }

        /// <summary>
        /// These graphics values are fixed null-device answers, where Unity reports the graphics
        /// device it actually uses.
        /// </summary>
        public static string graphicsDeviceName
        {
            get { return "Null Device"; }
        }

        public static Rendering.GraphicsDeviceType graphicsDeviceType
        {
            get { return Rendering.GraphicsDeviceType.Null; }
        }

        public static string graphicsDeviceVersion
        {
            get { return "NULL 1.0 [1.0]"; }
        }

        public static int graphicsMemorySize
        {
            get { return 0; }
        }
    }
}

namespace UnityEngine.Rendering
{
    // Stand-in for UnityEngine.Rendering.GraphicsDeviceType: only the null device is here.
    public enum GraphicsDeviceType
    {
        Null = 4
    }
}
