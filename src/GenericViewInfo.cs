/*
 * Holds the title and message that a GenericPrompt displays; both are set in the constructor and
 * read through getters.
 */
using UnityEngine;

using UI;

public class GenericViewInfo : IViewInfo 
{
    private string title;
    private string message;

    public GenericViewInfo(string title, string message)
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
