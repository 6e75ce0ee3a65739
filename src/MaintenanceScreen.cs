/*
 * Shows a maintenance message and, on retry, returns to SplashScreen.
 */
using UnityEngine;

using TMPro;

using UI;

public class MaintenanceScreen : View {

    [SerializeField]
    private TextMeshProUGUI message;
    

    public override void Init(IViewInfo info)
    {
        if (info != null)
        {
            MaintenanceViewInfo viewInfo = info as MaintenanceViewInfo;

            // A null message leaves the label's existing text in place.
            if(viewInfo.Message != null)
                message.text = viewInfo.Message;
        }
    }

    public void OnTryAgain ()
    {
        UIManager.ShowView<SplashScreen>(ViewLayers.Main);
    }
}
