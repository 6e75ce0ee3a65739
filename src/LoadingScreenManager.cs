/*
 * Runs transitions behind a modal loading view. Each static entry point resets state, records a
 * mode and its targets, and shows the loading view. When UIManager reports that view as shown,
 * StartLoading launches the coroutine for the mode. Those coroutines may load a scene and may show
 * a target view, wait for it to exist, and run the loading view's Load and then the target's. They
 * finish with EndLoading, which stops the coroutine and closes the loading view. Only one
 * transition is tracked at a time, since every entry point overwrites the shared fields.
 */
using UnityEngine;
using System;
using UI;
using System.Collections;
using UnityEngine.SceneManagement;

public class LoadingScreenManager : Manager<LoadingScreenManager>
{
    /// <summary>
    /// Raised with the new value whenever Percentage actually changes; a scene load pushes values
    /// up to half.
    /// </summary>
    public FloatEventHandler OnPercentageChanged;

    /// <summary>
    /// When set, Percentage reaching exactly 1 closes the loading view through EndLoading.
    /// </summary>
    [SerializeField]
    private bool endLoadingOnMaxPercentage;

    private AsyncOperation sceneLoadingAsyncOperation;

    public AsyncOperation SceneLoadingAsyncOperation
    {
        get { return sceneLoadingAsyncOperation; }
    }

    private IViewInfo screenToGoViewInfo;
    public IViewInfo ScreenToGoViewInfo
    {
        get { return screenToGoViewInfo; }
        set { screenToGoViewInfo = value; }
    }

    private Type loadingScreen;
    public Type LoadingScreen
    {
        get { return loadingScreen; }
        set { loadingScreen = value; } 
    }

    private IViewInfo loadingScreenViewInfo;
    public IViewInfo LoadingScreenViewInfo
    {
        get { return loadingScreenViewInfo; }
        set { loadingScreenViewInfo = value; }
    }

    private Type screenToGo;

    public Type ScreenToGo
    {
        // Logs an error on every read while unset, so the null check in LoadCoroutine logs it for
        // coroutine transitions that have no target.
        get 
        {
            if (screenToGo != null)
            {
                return screenToGo;
            }
            else
            {
                Debug.LogError("There was an issue with the screen you are trying to load!");
            }
            return null;
        }
        set { screenToGo = value; }
    }
    private ViewLayers layer;

    public ViewLayers Layer
    {
        get { return layer; }
        set { layer = value; }
    }

    private float percentage;
    public float Percentage
    {
        get { return percentage; }
        set
        {
            // Repeated values are ignored, so listeners and the end-of-load check run once per
            // distinct value.
            if (this.percentage != value)
            {
                percentage = value;
                if (OnPercentageChanged != null)
                    OnPercentageChanged(LoadingScreenManager.Instance, value);

				if (percentage == 1 && endLoadingOnMaxPercentage)
					EndLoading();
            }
        }
    }

    void Start()
    {
        Reset();
    }

    private string sceneToLoad;
    private IEnumerator coroutineToExecute;
    private Coroutine activeLoadingCoroutine;
    private LoadingMode mode;

    /// <summary>
    /// MANUAL runs only the loading view's own Load and leaves closing to EndLoading or Percentage.
    /// COROUTINE runs a caller's coroutine, then an optional target. SCREEN_ONLY shows a target
    /// view. SCENE loads a scene first.
    /// </summary>
    private enum LoadingMode
    {
        NONE,
        COROUTINE,
        MANUAL,
        SCREEN_ONLY,
        SCENE
    }

    public static void CoroutineTransition(Type loadingScreen, IEnumerator coroutine, IViewInfo loadingScreenViewInfo = null, Type screenToGo = null, ViewLayers layer = ViewLayers.Main, IViewInfo screenToGoviewInfo = null)
    {
        Instance.Reset();
        Instance.mode = LoadingMode.COROUTINE;
        Instance.loadingScreen = loadingScreen;
        Instance.loadingScreenViewInfo = loadingScreenViewInfo;
        Instance.coroutineToExecute = coroutine;
        Instance.ScreenToGo = screenToGo;
        Instance.ScreenToGoViewInfo = screenToGoviewInfo;
        Instance.Layer = layer;
        Instance.ShowLoadingScreen();
    }

    public void EndLoading()
    {
        // Stopping first keeps the transition coroutine from running its remaining steps after the
        // view closes.
        if (activeLoadingCoroutine != null)
            StopCoroutine(activeLoadingCoroutine);
        UI.View result = UIManager.GetInstance(LoadingScreen) as View;

        if (result != null)
            UIManager.CloseView(result);
    }

    private IEnumerator LoadCoroutine()
    {
        // The caller's coroutine runs to completion before any target view is shown.
        yield return StartCoroutine(coroutineToExecute);
        if (ScreenToGo != null)
        {
            UIManager.ShowView(ScreenToGo, Layer, ScreenToGoViewInfo);

            // ShowView may not create the view in the same frame, so this polls once per frame
            // until the instance exists and only then calls its Load.
            while (UIManager.GetInstance(ScreenToGo) == null)
            {
                yield return null;
            }

            yield return StartCoroutine(UIManager.GetInstance(LoadingScreen).Load());
            yield return StartCoroutine(UIManager.GetInstance(ScreenToGo).Load());
        }
        EndLoading();
    }

    private IEnumerator LoadSceneAndScreen()
    {
        // A null or empty scene name skips straight to showing the target view.
        if (!string.IsNullOrEmpty(sceneToLoad))
        {
            sceneLoadingAsyncOperation = SceneManager.LoadSceneAsync(sceneToLoad);

            while (!sceneLoadingAsyncOperation.isDone)
            {
                // Scene progress fills only the first half of the bar: progress 0.6 reports 0.3.
                Percentage = (sceneLoadingAsyncOperation.progress / 2.0f);
                yield return null;
            }

            // Cleared so SceneLoadingAsyncOperation reads null once the scene is in.
            sceneLoadingAsyncOperation = null;
        }

        UIManager.ShowView(ScreenToGo, Layer, ScreenToGoViewInfo);

        while (UIManager.GetInstance(ScreenToGo) == null)
        {
            yield return null;
        }

        yield return StartCoroutine(UIManager.GetInstance(LoadingScreen).Load());
        yield return StartCoroutine(UIManager.GetInstance(ScreenToGo).Load());

        EndLoading();
    }

    private IEnumerator LoadScreen()
    {
        UIManager.ShowView(ScreenToGo, Layer, ScreenToGoViewInfo);

        while (UIManager.GetInstance(ScreenToGo) == null)
        {
            yield return null;
        }

        yield return StartCoroutine(UIManager.GetInstance(LoadingScreen).Load());
        yield return StartCoroutine(UIManager.GetInstance(ScreenToGo).Load());

        EndLoading();
    }

    public static void ManualTransition(Type loadingScreen, IViewInfo loadingScreenViewInfo = null)
    {
        Instance.Reset();
        Instance.mode = LoadingMode.MANUAL;
        Instance.loadingScreen = loadingScreen;
        Instance.loadingScreenViewInfo = loadingScreenViewInfo;
        Instance.ShowLoadingScreen();
    }

    /// <summary>
    /// Loading-view info is not cleared here; every entry point sets it again.
    /// </summary>
    private void Reset()
    {
        Instance.mode = LoadingMode.NONE;
        Instance.loadingScreen = null;
        Instance.coroutineToExecute = null;
        Instance.ScreenToGo = null;
        Instance.ScreenToGoViewInfo = null;
        Instance.Layer = ViewLayers.Back;
        Instance.sceneToLoad = null;
    }

    private void ShowLoadingScreen()
    {
        // Written to the field, not the property, so the reset to 0 raises no OnPercentageChanged
        // and cannot trigger EndLoading.
        percentage = 0f;
        // Subscribed before ShowView, so a notification raised during that call still reaches
        // StartLoading.
        UIManager.OnShowedView += Instance.StartLoading;
        UIManager.ShowView(loadingScreen, ViewLayers.Modal, loadingScreenViewInfo);
    }

    private void StartLoading(IView view, IViewInfo viewInfo)
    {
        // Other views shown meanwhile are ignored, and the handler stays subscribed until the
        // loading view itself appears.
        if (view.GetType() != LoadingScreen)
            return;

        // Removing a fresh delegate works because delegates compare by target and method.
        // Unsubscribing here makes each transition start only once.
        UIManager.OnShowedView -= StartLoading;

        switch (mode)
        {
            case LoadingMode.MANUAL:
                activeLoadingCoroutine = StartCoroutine(UIManager.GetInstance(LoadingScreen).Load());
                break;
            case LoadingMode.COROUTINE:
                // A COROUTINE transition with no coroutine starts nothing and leaves the loading
                // view open.
                if (coroutineToExecute != null)
                    activeLoadingCoroutine = StartCoroutine(LoadCoroutine());
                break;
            case LoadingMode.SCREEN_ONLY:
                activeLoadingCoroutine = StartCoroutine(LoadScreen());
                break;
            case LoadingMode.SCENE:
                activeLoadingCoroutine = StartCoroutine(LoadSceneAndScreen());
                break;
            default:
                break;
        }
    }

    public static void TransitionTo(Type loadingScreen, Type screenToGo, ViewLayers layer = ViewLayers.Main, IViewInfo loadingScreenViewInfo = null, IViewInfo screenToGoviewInfo = null)
    {
        Instance.Reset();
        Instance.mode = LoadingMode.SCREEN_ONLY;
        Instance.loadingScreen = loadingScreen;
        Instance.loadingScreenViewInfo = loadingScreenViewInfo;
        Instance.ScreenToGo = screenToGo;
        Instance.ScreenToGoViewInfo = screenToGoviewInfo;
        Instance.Layer = layer;
        Instance.ShowLoadingScreen();
    }

    public static void TransitionTo(string scene, Type loadingScreen, Type screenToGo, ViewLayers layer = ViewLayers.Main, IViewInfo loadingScreenViewInfo = null, IViewInfo screenToGoviewInfo = null)
    {
        Instance.Reset();
        Instance.mode = LoadingMode.SCENE;
        Instance.sceneToLoad = scene;
        Instance.loadingScreen = loadingScreen;
        Instance.loadingScreenViewInfo = loadingScreenViewInfo;
        Instance.ScreenToGo = screenToGo;
        Instance.Layer = layer;
        Instance.ScreenToGoViewInfo = screenToGoviewInfo;
        Instance.ShowLoadingScreen();
    }
}
