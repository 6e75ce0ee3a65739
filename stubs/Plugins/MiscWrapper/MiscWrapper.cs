// Stand-in for the native device bridge MiscWrapper: permission questions are answered on the device console (`allow yes|no`).
using System;
using System.IO;
using UnityEngine;

public static class MiscWrapper
{
    private static string pendingObject;
    private static string pendingMethod;
    private static bool commandRegistered;

    public static void HasCameraAccess(string callbackObjectName, string callbackMethodName)
    {
        Ask("camera access", callbackObjectName, callbackMethodName);
    }

    public static void HasAndroidPermissions(string[] permissions, string callbackObjectName, string callbackMethodName)
    {
        Ask(string.Join(", ", permissions), callbackObjectName, callbackMethodName);
    }

    /// <summary>
    /// Copies the file into the CameraRoll folder of the app's data and answers "true" when done.
    /// </summary>
    public static void TransferToCameraRoll(string filePath, string callbackObjectName, string callbackMethodName)
    {
        bool done = false;
        try
        {
            string folder = Path.Combine(Application.persistentDataPath, "CameraRoll");
            Directory.CreateDirectory(folder);
            File.Copy(filePath, Path.Combine(folder, Path.GetFileName(filePath)), true);
            Debug.Log("Camera roll: saved " + Path.GetFileName(filePath) + " in " + folder);
            done = true;
        }
        catch (Exception e)
        {
            Debug.LogWarning("Camera roll: " + e.Message);
        }
        Answer(callbackObjectName, callbackMethodName, done);
    }

    private static void Ask(string what, string callbackObjectName, string callbackMethodName)
    {
        if (!commandRegistered)
        {
            commandRegistered = true;
            DeviceConsole.Register("allow", OnAllowCommand);
        }
        pendingObject = callbackObjectName;
        pendingMethod = callbackMethodName;
        Debug.Log("Permission asked (" + what + "): answer with `allow yes` or `allow no`");
    }

    private static void OnAllowCommand(string answer)
    {
        if (pendingObject == null)
        {
            Debug.Log("allow: no permission is asked");
            return;
        }
        string objectName = pendingObject;
        pendingObject = null;
        Answer(objectName, pendingMethod, answer != null && answer.Trim().ToLowerInvariant().StartsWith("y"));
    }

    private static void Answer(string callbackObjectName, string callbackMethodName, bool result)
    {
        GameObject target = GameObject.Find(callbackObjectName);
        if (target != null)
        {
            target.SendMessage(callbackMethodName, result ? "true" : "false");
        }
    }
}
