/*
 * Holds a title and a message for MaintenanceScreen, which reads only the message.
 */
using UnityEngine;

using UI;

public class MaintenanceViewInfo : IViewInfo 
{
    private string title;
    private string message;

    public MaintenanceViewInfo(string title, string message)
    {
        this.title = title;
        this.message = message;
    }


    public string Title
    {
        get { return title; }
    }

    public string Message
    {
        get { return message; }
    }
}
