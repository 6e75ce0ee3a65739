/*
 * Bottom navigation bar with one tab per screen category, reachable through a static instance.
 * Selecting a tab logs the click, shows the processing modal and opens the tab's screen. Leaving
 * the scan tab first destroys the scanner and waits until it reports destroyed before switching.
 * OnRefocus runs on each shown view and lights the tab whose category lists the current main
 * view's type, so the highlight follows navigation started from anywhere.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using UI;

public class NavigationMenu : View
{
    /// <summary>
    /// Set in Start, so Instance is null until the menu's Start has run.
    /// </summary>
    private static NavigationMenu instance;

    [SerializeField]
    private CanvasGroup canvasGroup;
    [SerializeField]
    private Canvas canvas;
    [SerializeField]
    private List<NavigationTab> navigationTabs;

    private NavigationTab currentTab;

    public static NavigationMenu Instance
    {
        get { return instance; }
    }

    public NavigationTab CurrentTab
    {
        get { return currentTab; }
    }


    private void Start()
    {

        instance = this;

        canvas.sortingLayerName = "Main";

        // Removed again in OnDestroy, so a destroyed menu is not called on later view changes.
        UIManager.OnShowedView += OnRefocus;
    }

    private void OnDestroy()
    {
        UIManager.OnShowedView -= OnRefocus;
    }


    private void Init (IViewInfo viewInfo)
    {
    }

    public void ForceAllToggles(bool toggle)
    {
        for (int i = 0; i < navigationTabs.Count; i++)
        {
            navigationTabs[i].ToggleButton.ToggleState = toggle;
        }
    }

    public void OnRefocus(IView view, IViewInfo viewInfo)
    {
        if (UIManager.CurrentMainViewType != null)
        {
            for (int i = 0; i < navigationTabs.Count; i++)
            {
                // Matches by assembly-qualified type name, and a tab is re-lit only when it is not
                // already on, which avoids clearing and resetting the same tab.
                if (navigationTabs[i].NavigationData.ScreensFromThisCategory.Contains(UIManager.CurrentMainViewType.AssemblyQualifiedName) && !navigationTabs[i].ToggleButton.ToggleState)
                {
                    ForceAllToggles(false);
                    navigationTabs[i].ToggleButton.ToggleState = true;
                }
            }
        }
    }

    public void OpenProfile()
    {
        // Returns early when profile is already the current tab, so no repeat analytics event or
        // processing modal is produced.
        if (currentTab != null && currentTab.NavigationData.Category == NavigationData.ENavCategory.PROFILE)
            return;
        
        for (int i = 0; i < navigationTabs.Count; i++)
        {
            if (navigationTabs[i].NavigationData.Category == NavigationData.ENavCategory.PROFILE)
            {
                SelectTab(navigationTabs[i]);
                break;
            }
        }
    }

    public void SelectTab(NavigationTab selectedTab)
    {
        string localyticsTag = "bottom_nav_click";
        Dictionary<string, string> argument = new Dictionary<string, string>();
        argument.Add("bottom_nav_button_click_name", selectedTab.NavigationData.Category.ToString());

        LocalyticsManager.TagEvent(localyticsTag, argument);

        ProcessingModal.IsProcessingRequest = true;
        UIManager.ShowView<ProcessingModal>(ViewLayers.Modal);

        ForceAllToggles(false);

        // In the scanner case, currentTab switches at once, but the screen is shown later by
        // CloseScanner once the scanner is gone.
        if (currentTab != null && currentTab.NavigationData.Category == NavigationData.ENavCategory.SCAN && ScanScreen.Instance != null)
        {
            ScanScreen.Instance.DestroyScanner();
            currentTab = selectedTab;
            StartCoroutine(CloseScanner());
        }
        else
        {
            currentTab = selectedTab;
            selectedTab.ToggleButton.ToggleState = true;
            UIManager.ShowView(selectedTab.NavigationData.LaunchedScreen);
        }
    }

    private IEnumerator CloseScanner()
    {
        while(!ScanScreen.Instance.ScannerDestroyed())
        {
            // Polls every 0.01 seconds until ScannerDestroyed reports true.
            yield return new WaitForSeconds(0.01f);
        }

        ForceAllToggles(false);
        currentTab.ToggleButton.ToggleState = true;
        UIManager.ShowView(currentTab.NavigationData.LaunchedScreen);
    }
}
