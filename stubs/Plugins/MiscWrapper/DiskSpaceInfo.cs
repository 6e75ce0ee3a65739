// Stand-in for the native device bridge DiskSpaceInfo: the free space of the disk that holds the app's data.
using System.IO;
using UnityEngine;

public static class DiskSpaceInfo
{
    /// <summary>
    /// Free bytes on the drive of Application.persistentDataPath.
    /// </summary>
    public static long FreeSpaceInfo
    {
        get { return new DriveInfo(Path.GetFullPath(Application.persistentDataPath)).AvailableFreeSpace; }
    }
}
