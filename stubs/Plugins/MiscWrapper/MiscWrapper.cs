// Stand-in for the native device bridge MiscWrapper: permission questions are answered on the device console (`allow yes|no`),
// the date picker by `date YYYY-MM-DD` (`date` alone cancels it).
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class MiscWrapper
{
    private static string pendingObject;
    private static string pendingMethod;
    private static bool commandRegistered;
    private static string dateObject;
    private static string dateMethod;
    private static DateTime minDate;
    private static DateTime maxDate;
    private static bool dateCommandRegistered;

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

    /// <summary>
    /// Opens the date picker (the default date is where its wheels start); the date chosen on the console goes back as
    /// "yyyy-MM-dd" to the named object's method. A minimum or maximum with year 0 is no limit.
    /// </summary>
    public static void ShowDatePicker(string submitText, string cancelText, int defaultYear, int defaultMonth, int defaultDay, int minYear, int minMonth, int minDay, int maxYear, int maxMonth, int maxDay, string callbackObjectName, string callbackMethodName)
    {
        if (!dateCommandRegistered)
        {
            dateCommandRegistered = true;
            DeviceConsole.Register("date", OnDateCommand);
        }
        dateObject = callbackObjectName;
        dateMethod = callbackMethodName;
        minDate = minYear > 0 ? new DateTime(minYear, Math.Max(minMonth, 1), Math.Max(minDay, 1)) : DateTime.MinValue;
        maxDate = maxYear > 0 ? new DateTime(maxYear, Math.Max(maxMonth, 1), Math.Max(maxDay, 1)) : DateTime.MaxValue;
        Debug.Log("Date picker open at " + defaultYear + "-" + defaultMonth + "-" + defaultDay + " (" + submitText + " / " + cancelText + "): answer with `date YYYY-MM-DD`, or `date` to cancel");
    }

    private static void OnDateCommand(string answer)
    {
        DateTime date;
        if (dateObject == null)
        {
            Debug.Log("date: no date picker is open");
        }
        else if (answer.Length == 0)
        {
            dateObject = null;
        }
        else if (!DateTime.TryParseExact(answer, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date) || date < minDate || date > maxDate)
        {
            Debug.Log("date: give a date YYYY-MM-DD from " + minDate.ToString("yyyy-MM-dd") + " to " + maxDate.ToString("yyyy-MM-dd"));
        }
        else
        {
            GameObject target = GameObject.Find(dateObject);
            dateObject = null;
            if (target != null)
            {
                target.SendMessage(dateMethod, date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            }
        }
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
