/*
 * Shown when the network is unavailable. TryAgain shows the processing modal for half a second and
 * then checks reachability. If the network is reachable, it runs and clears the OnReconnect
 * listeners and closes every instance of this screen. Otherwise it ends the processing state and
 * the screen stays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UI;


public class NetworkUnavailableScreen : View {

    public static UEventHandler OnReconnect = new UEventHandler();
    private const float FAKE_WAIT_TIMER = 0.5f;
    
    public void TryAgain ()
    {
        StartCoroutine(ValidateNetworkAvailability());
    }


    private IEnumerator ValidateNetworkAvailability()
    {
        // PreventDisplay is saved and forced off so the modal appears during the check, then
        // restored after the wait.
        bool processingOverrideBuffer = ProcessingModal.PreventDisplay;
        ProcessingModal.IsProcessingRequest = true;
        ProcessingModal.PreventDisplay = false;

        if (ProcessingModal.Instance == null)
        {
            UIManager.ShowView<ProcessingModal>(ViewLayers.Modal);
        }

        yield return new WaitForSeconds(FAKE_WAIT_TIMER);

        ProcessingModal.PreventDisplay = processingOverrideBuffer;

        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            if (OnReconnect != null)
            {
                OnReconnect.Invoke();
                OnReconnect.Clear();
            }

            UIManager.CloseAllViewOfType<NetworkUnavailableScreen>();
        }
        else
        {
            ProcessingModal.IsProcessingRequest = false;
        }
    }

    private void OnDestroy()
    {
        // Clears the processing flag so it does not stay set if the screen is destroyed during a
        // check.
        ProcessingModal.IsProcessingRequest = false;
    }
}
