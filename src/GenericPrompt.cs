/*
 * Shows a prompt with a title and a message, given either as free text or as a canned message. Pop
 * closes any open GenericPrompt before showing a new one on the prompt layer, so only one is up at
 * a time. Confirm runs the listeners on the static OnConfirm handler and then clears them.
 */
using TMPro;

using UnityEngine;

using UI;

public class GenericPrompt : View
{
	public enum ECannedMessage
	{
		UNAVAILABLE_CONTENT,
		UNEXPECTED_ERROR
	}

    [HideInInspector]
    public static UEventHandler OnConfirm = new UEventHandler();


    [SerializeField]
    private TextMeshProUGUI displayedMessage;
    [SerializeField]
    private TextMeshProUGUI displayedTitle;


    public override void Init(IViewInfo info)
    {
        if(info != null)
        {
            GenericViewInfo viewInfo = info as GenericViewInfo;
            displayedMessage.text = viewInfo.Message;
            displayedTitle.text = viewInfo.Title;
        }
    }

    public void Confirm()
    {
        if(OnConfirm != null)
        {
            OnConfirm.Invoke();
            // Clearing after the invoke means each listener fires for one confirmation only and
            // must be added again for the next prompt.
            OnConfirm.Clear();
        }
    }

	/// <summary>
	/// Each enum value maps to a fixed title and message; a value with no case shows nothing.
	/// </summary>
	public static void Pop(ECannedMessage message)
	{
		switch(message)
		{
			case ECannedMessage.UNAVAILABLE_CONTENT:
				Pop("Sorry", "This feature isn't ready yet.");
				break;

			case ECannedMessage.UNEXPECTED_ERROR:
				Pop("ERROR", "An unexpected error has been encountered.");
				break;
		}
	}

	public static void Pop(string title = "", string message = "")
	{
		UIManager.CloseAllViewOfType<GenericPrompt>();
		UIManager.ShowView<GenericPrompt>(ViewLayers.Prompt, new GenericViewInfo(title, message));
	}
}
