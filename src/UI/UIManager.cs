/*
 * Builds a persistent UI canvas with one child transform per ViewLayers value, and opens and
 * closes views on those layers as coroutines. Awake must run before any show: it creates the
 * canvas, the optional camera, the layer transforms and one loader for each concrete View subclass
 * found by reflection. A show request goes through a public ShowView overload into the private
 * ShowView. That method records Main-layer history and starts ShowViewAsync, which closes the
 * current main view, builds the new one from a preload pool or from Resources, parents it, and
 * runs Init and Intro. Closing runs Outro and then Close, which destroys the visual and unloads
 * assets. All state is static and shared: views, viewsInTransition guards each type against
 * overlapping transitions, and blocking allows only one Main-layer show at a time.
 */
namespace UI
{
    using UnityEngine;
    using UnityEngine.Events;
    using System;
    using System.Linq;
    using System.Collections;
    using System.Collections.Generic;
    using Cameraman;

    public class UIManager : Manager<UIManager>
    {
        /// <summary>
        /// One loader per concrete View type, added in Awake. A loader's visual caches the prefab,
        /// or the pooled instance, once the view has been shown.
        /// </summary>
        private static HashSet<ViewLoader>
            definitions = new HashSet<ViewLoader>();

        /// <summary>
        /// Filled when PreloadViewCoroutine finishes. An entry is removed when that view type is
        /// shown or closed, so a preload serves a single show.
        /// </summary>
        private static Dictionary<Type, PreloadedViewInfo>
            preloadedViewsByType = new Dictionary<Type, PreloadedViewInfo>();

        /// <summary>
        /// Every view that got through Init in ShowViewAsync and has not yet been passed to Close.
        /// The lookup and close-by-type methods search this set.
        /// </summary>
        private static HashSet<IView>
            views = new HashSet<IView>();

        /// <summary>
        /// The request that produced the current main view. A later Main-layer request pushes it
        /// onto previousMainViewsStack.
        /// </summary>
        private static ShowViewInfo
            currentMainShowViewInfo = null;

        /// <summary>
        /// Types currently being shown or closed. ShowView and CloseView ignore a type already in
        /// here.
        /// </summary>
        private static HashSet<Type>
            viewsInTransition = new HashSet<Type>();

        private static Stack<ShowViewInfo>
            previousMainViewsStack = new Stack<ShowViewInfo>();

        private static Dictionary<ViewLayers, Transform>
            layers = new Dictionary<ViewLayers, Transform>();

        private static Canvas
            canvas;

        private static RectTransform
            canvasTransform;

        /// <summary>
        /// The running Main-layer ShowViewAsync coroutine. While it is non-null, further Main-layer
        /// shows are rejected; it is reset when that coroutine finishes or bails out.
        /// </summary>
        private static Coroutine
            blocking = null;

        private static CameraBehaviour
            cameraInstance;

        /// <summary>
        /// Instantiated once in Awake to become the shared canvas.
        /// </summary>
        [SerializeField, DefaultPrefab("Framework/Prefabs/Canvas")]
        private Canvas template;

        /// <summary>
        /// Optional. When set, the canvas switches to ScreenSpaceCamera and renders through an
        /// instance of this camera.
        /// </summary>
        [SerializeField]
        private CameraBehaviour cameraPrefab;

        /// <summary>
        /// Assigned only after the new view's Intro finishes, and cleared in Close. While a main
        /// transition runs it can therefore be null.
        /// </summary>
        private static IView
            mainView = null;

        private static Type
            currentMainViewType = null;

        /// <summary>
        /// Info from the latest ShowView request that passed its checks. The next request copies it
        /// into closingViewInfo, so the main view being replaced receives its own info in
        /// OnClosedView.
        /// </summary>
        private static IViewInfo
            currenViewInfo = null;

        private static IViewInfo
            closingViewInfo = null;

        public static bool Transitioning
        {
            get
            {
                return (viewsInTransition.Count > 0);
            }
        }

        /// <summary>
        /// Counts any child GameObject of the Modal layer, including a view still playing its
        /// intro.
        /// </summary>
        public static bool ModalOnScreen
        {
            get
            {
                Transform con = null;
                layers.TryGetValue(ViewLayers.Modal, out con);
                return con.childCount > 0;
            }
        }

        public static bool PromptOnScreen
        {
            get
            {
                Transform con = null;
                layers.TryGetValue(ViewLayers.Prompt, out con);
                return con.childCount > 0;
            }
        }

        public static Canvas Canvas
        {
            get
            {
                return canvas;
            }
        }

        /// <summary>
        /// Null when no cameraPrefab was assigned.
        /// </summary>
        public static CameraBehaviour CameraBehaviour
        {
            get
            {
                return cameraInstance;
            }
        }

        public static Type CurrentMainViewType
        {
            get
            {
                return currentMainViewType;
            }
        }

        public delegate void UIEventHandler(IView screen);
        /// <summary>
        /// Raised after Init and after Visual is assigned, but before Intro plays.
        /// </summary>
        public static event UIEventHandler OnViewLoaded;

        public delegate void UIEventViewInfoHandler(IView screen, IViewInfo viewInfo);
        /// <summary>
        /// Raised after Intro completes. OnClosedView is raised after the visual has been
        /// destroyed.
        /// </summary>
        public static event UIEventViewInfoHandler OnShowedView;
        public static event UIEventViewInfoHandler OnClosedView;

        /// <summary>
        /// A show request as replayed by PreviousMainView. Normally only one of view or type is
        /// set, matching the public overload that was used.
        /// </summary>
        public class ShowViewInfo
        {
            public IView view;
            public Type type;
            public ViewLayers layer;
            public IViewInfo viewInfo;
        }

        private class ViewLoader
        {
            /// <summary>
            /// Holds a prefab loaded from Resources, or the pool instance of a preloaded view.
            /// IsLoaded reports whether this is non-null.
            /// </summary>
            public GameObject visual;

            public ViewLoader()
            {

            }
        }

        /// <summary>
        /// Keyed by view type; these are the loaders created by the assembly scan in Awake.
        /// </summary>
        private class TypeViewLoader : ViewLoader
        {
            private Type type;

            public TypeViewLoader(Type type)
            {
                this.type = type;
            }

            public Type Type
            {
                get
                {
                    return this.type;
                }
            }
        }

        /// <summary>
        /// Keyed by an existing view object; GetLoader(IView) matches it by reference.
        /// </summary>
        private class FileViewLoader : ViewLoader
        {
            private IView view;

            public FileViewLoader(IView view)
            {
                this.view = view;
            }

            public IView View
            {
                get
                {
                    return this.view;
                }
            }
        }

        private void Awake()
        {
            // Initialize canvas & camera.

            canvas = GameObject.Instantiate(this.template.gameObject).GetComponent<Canvas>();
            canvasTransform = canvas.GetComponent<RectTransform>();
            // Keeps the canvas across scene loads. Layers and view instances parented under it
            // survive with it.
            DontDestroyOnLoad(canvas);

            // The distance from the camera used only when renderMode is ScreenSpaceCamera, which
            // is set just below.
            canvas.planeDistance = 7.5f;
            if(this.cameraPrefab != null){
                cameraInstance = Instantiate(this.cameraPrefab.gameObject, Vector3.zero, Quaternion.identity).GetComponent<CameraBehaviour>();
                DontDestroyOnLoad(cameraInstance);

                canvas.renderMode = RenderMode.ScreenSpaceCamera;
                canvas.worldCamera = cameraInstance.GetComponent<Camera>();
            }

            // Create layers
            foreach (ViewLayers layerType in System.Enum.GetValues(typeof(ViewLayers)))
            {
                // Each enum value becomes an empty RectTransform child named after the value,
                // stretched over the whole canvas by SetParentAndAlign.
                GameObject go = new GameObject(layerType.ToString());
                RectTransform trans = go.AddComponent<RectTransform>();
                SetParentAndAlign(go, canvas.gameObject);
                layers.Add(layerType, trans);
            }

            // Iterate over all loaded assemblies, find & add all views subclasses to index.
            foreach (System.Reflection.Assembly ass in AppDomain.CurrentDomain.GetAssemblies())
            {
                // If GetTypes throws, the error is logged and this empty array is kept, so that
                // assembly adds nothing and the scan goes on.
                Type[] types = new Type[0];

                try
                {
                    types = ass.GetTypes();
                } 
                catch (Exception exc)
                {
                    Debug.LogError("Error while getting types for assembly: " + ass.FullName + ", " + exc);
                }

                foreach (Type type in types)
                {
                    // Only non-abstract types assignable to View get a loader. An IView
                    // implementation that does not derive from View gets none, so ShowView by type
                    // returns silently for it.
                    if (type.IsAbstract || !typeof(View).IsAssignableFrom(type))
                        continue;

                    definitions.Add(new TypeViewLoader(type));
                }
            }
        }

        /// Preloads the view specified by the type parameter. This method should be used preferrentially over any showview calls for that view.
        /// This will place a disabled object in Resources memory, so use it responsibly.
        public static Coroutine PreloadView<T>()
        {
            // this prevents preloads from overlapping with showviews.
            foreach (IView view in views)
            {
                // The match includes subclasses. If any live view is T or derives from it, no
                // coroutine starts and null is returned.
                if (typeof(T).IsAssignableFrom(view.GetType()))
                    return null;
            }

            // Runs on Universe.Instance rather than on this manager's Instance.
            return Universe.Instance.StartCoroutine(PreloadViewCoroutine<T>());
        }

        private static IEnumerator PreloadViewCoroutine<T>()
        {
            Type type = typeof(T);

            // Resources path convention: a type named MainMenu loads "UI/MainMenu/MainMenu".
            // ShowViewAsync and UnpreloadAllViewsOfType build the same path.
            string path = "UI/" + type.Name + "/" + type.Name;

            GameObject view = Resources.Load(path, typeof(GameObject)) as GameObject;

            CanvasGroup canvasGroup = view.GetComponent<CanvasGroup>();
            float initialAlpha = canvasGroup.alpha;
            // The alpha is changed on the prefab asset itself while the pool preloads it.
            // initialAlpha is stored so ShowViewAsync can restore it on pooled instances.
            canvasGroup.alpha = 0; // prevents sight of previous-instantiated object from poolabledestroyer components

            yield return ObjectPoolController.Preload(view);

            canvasGroup.alpha = initialAlpha;
            preloadedViewsByType[type] = new PreloadedViewInfo(view, initialAlpha);
        }

        public static void UnpreloadAllViewsOfType<T>()
        {
            Type type = typeof(T);

            string path = "UI/" + type.Name + "/" + type.Name;
            GameObject prefab = Resources.Load(path, typeof(GameObject)) as GameObject;
            // Finds the pool through the prefab's PoolableObject component and disposes it. The
            // entry in preloadedViewsByType is left as it is.
            ObjectPoolController.ObjectPool pool = ObjectPoolController.GetPool(prefab.GetComponent(typeof(PoolableObject)) as PoolableObject);
            pool.Dispose();
        }

        /// visual-2d space is screen pixel size, with top left 0,0
        public static Vector2 WorldToUI(Vector3 worldPos, Vector2 uiPosOffset)
        {
            // Viewport coordinates run from 0 to 1 and come from Camera.main, not from
            // cameraInstance.
            var vpPos = (Vector2)Camera.main.WorldToViewportPoint(worldPos);
            // Scales the viewport position by the canvas size. With a 1920x1080 canvas and
            // viewport (0.5, 0.25), this gives (960, 270) before the offset.
            var uiPos = new Vector2(canvasTransform.sizeDelta.x * vpPos.x, canvasTransform.sizeDelta.y * vpPos.y);
            uiPos += uiPosOffset;
            // The int casts truncate toward zero, so 960.7 becomes 960.
            uiPos.x = (int)uiPos.x;
            uiPos.y = (int)uiPos.y;
            return uiPos;
        }

        public static bool IsLoaded(Type type)
        {
            ViewLoader loader = GetLoader(type);
            return loader != null && loader.visual != null;
        }

        public static bool IsLoaded(IView view)
        {
            ViewLoader loader = GetLoader(view);
            return loader != null && loader.visual != null;
        }

        /// <summary>
        /// A linear scan over definitions; the first TypeViewLoader with this exact type wins.
        /// </summary>
        private static ViewLoader GetLoader(Type type)
        {
            foreach(ViewLoader loader in definitions)
            {
                if(loader is TypeViewLoader && ((TypeViewLoader)loader).Type == type)
                {
                    return loader;
                }
            }
            return null;
        }

        private static ViewLoader GetLoader(IView view)
        {
            foreach(ViewLoader loader in definitions)
            {
                if(loader is FileViewLoader && ((FileViewLoader)loader).View == view)
                {
                    return loader;
                }
            }
            return null;
        }

        public static void ShowView<T>(ViewLayers layer = ViewLayers.Main, IViewInfo viewInfo = null) where T : IView
        {
            ShowView(typeof(T), layer, viewInfo);
        }

        public static void ShowView(Type type, ViewLayers layer = ViewLayers.Main, IViewInfo viewInfo = null)
        {
            if(type == null){ return; }

            // The comparison uses the exact runtime type, so a subclass of the current main view
            // is still shown. A type that is mid-transition is caught later by viewsInTransition.
            if(layer == ViewLayers.Main && mainView != null && mainView.GetType() == type)
            {
                return;
            }

            // Null for any type the scan in Awake did not index; the private ShowView then does
            // nothing.
            ViewLoader loader = GetLoader(type);

            ShowView(null, type, loader, layer, viewInfo);
        }

        public static void ShowView(IView view, ViewLayers layer = ViewLayers.Main, IViewInfo viewInfo = null)
        {
            if(view == null){ return; }

            if(layer == ViewLayers.Main && mainView == view){ return; }

            ViewLoader loader = GetLoader(view);

            ShowView(view, null, loader, layer, viewInfo);
        }

        public static void PreviousMainView()
        {
            if(previousMainViewsStack.Count == 0) { return; }

            // invalidate current, so we don't re-add an invalid view to the stack
            currentMainShowViewInfo = null;

            ShowViewInfo showViewInfo = previousMainViewsStack.Pop();
            ViewLoader loader = null;
            if(showViewInfo.type != null)
            {
                // The stored type is tried first, and the view reference is used only when no type
                // was recorded.
                loader = GetLoader(showViewInfo.type);
            }
            else if(showViewInfo.view != null)
            {
                loader = GetLoader(showViewInfo.view);
            }

            // Because currentMainShowViewInfo was cleared, the private ShowView records this entry
            // as current without pushing anything.
            ShowView(showViewInfo.view, showViewInfo.type, loader, showViewInfo.layer,  showViewInfo.viewInfo);
        }

        /// <summary>
        /// The checks run in order: missing loader, type already transitioning, Main layer busy.
        /// The view info is rotated only after all three pass.
        /// </summary>
        private static void ShowView(IView view, Type type, ViewLoader loader, ViewLayers layer, IViewInfo viewInfo)
        {
            if(loader == null) { return; }

            if((view != null && viewsInTransition.Contains(view.GetType())) ||
               (type != null && viewsInTransition.Contains(type)))
            {
                // Already transitioning
                return;
            }

            if (layer == ViewLayers.Main && blocking != null) { return; }

            // This happens for every layer, so a non-Main show also replaces the info later handed
            // to the main view when it closes.
            closingViewInfo = currenViewInfo;
            currenViewInfo = viewInfo;

            // Only Main-layer shows are recorded in history and kept in blocking. Other layers
            // start their coroutine without either.
            if (layer == ViewLayers.Main)
            {
                if(currentMainShowViewInfo != null)
                {
                    previousMainViewsStack.Push(currentMainShowViewInfo);
                }

                currentMainShowViewInfo = new ShowViewInfo()
                {
                    view = view,
                    type = type,
                    layer = layer,
                    viewInfo = viewInfo
                };
                
                blocking = Instance.StartCoroutine(ShowViewAsync(view, type, loader, layer, viewInfo));
            }
            else
            {
                Instance.StartCoroutine(ShowViewAsync(view, type, loader, layer, viewInfo));
            }
        }

        private static IEnumerator ShowViewAsync(IView view, Type type, ViewLoader loader, ViewLayers layer, IViewInfo viewInfo)
        {
            // When a view object was passed, its runtime type drives the preload lookup, the
            // Resources path and the transition guard.
            if (view != null && type == null)
            {
                type = view.GetType();
            }

            // Added before the first yield, so a repeat request for the same type is rejected
            // while this coroutine runs.
            viewsInTransition.Add(type);

            GameObject viewInstance;
            PreloadedViewInfo preloadedView;
            if (preloadedViewsByType.TryGetValue(type, out preloadedView))
            {
                // If this is a main view, close the current main view BEFORE we display the new view.
                if (layer == ViewLayers.Main && mainView != null)
                {
                    yield return Instance.StartCoroutine(CloseViewAsync(mainView, closingViewInfo));
                }

                // The preload entry is used up here, so the next show of this type goes through
                // the Resources branch unless it is preloaded again.
                RemovePreloadedView(preloadedView.viewPrefab.GetComponent<IView>());
                    
                // This object was preloaded, instantiate that.
                viewInstance = ObjectPoolController.Instantiate(preloadedView.viewPrefab);

                // For preloaded views the loader caches the live instance, not the prefab.
                loader.visual = viewInstance;

                // Restore the initial alpha of the preloaded view
                viewInstance.GetComponent<CanvasGroup>().alpha = preloadedView.initialAlpha;
            }
            else
            {
                ResourceRequest request = null;
                // Loading starts only when no prefab is cached. It is launched before the old main
                // view closes, so the load overlaps the outro.
                if (loader.visual == null)
                {
                    string path = "UI/" + type.Name + "/" + type.Name;
                    request = Resources.LoadAsync(path, typeof(GameObject));
                }

                // If this is a main view, close the current main view BEFORE we display the new (but after request sent)
                if (layer == ViewLayers.Main && mainView != null)
                {
                    yield return Instance.StartCoroutine(CloseViewAsync(mainView, closingViewInfo));
                }

                if(request != null)
                {
                    if (request.isDone == false)
                    {
                        // Yielding a ResourceRequest resumes the coroutine once the asset has
                        // loaded.
                        yield return request;
                    }

                    loader.visual = request.asset as GameObject;
                }

                // A missing asset clears this type's transition mark and the Main-layer block, so
                // later requests are not held up.
                if (loader.visual == null)
                {
                    viewsInTransition.Remove(type);
                    if (layer == ViewLayers.Main) { blocking = null; }
                    yield break;
                }

                viewInstance = Instantiate(loader.visual, Vector3.zero, Quaternion.identity);
            }

            // Parents the instance under the chosen layer and stretches it over that layer.
            SetParentAndAlign(viewInstance, layers[layer].gameObject);

            // Setup sorting layers
            Canvas canvas = viewInstance.GetComponent<Canvas>();
            // The root of the view prefab must carry a Canvas. Without one, the coroutine stops
            // after clearing its transition state, and the view is never registered or
            // initialised.
            if(canvas == null)
            {
                viewsInTransition.Remove(type);
                if (layer == ViewLayers.Main) { blocking = null; }
                yield break;
            }

            Canvas[] canvases = viewInstance.GetComponentsInChildren<Canvas>();
            for (int i = 0; i < canvases.Length; i++)
            {
                canvases[i].overrideSorting = true;
                // Sorting-layer names come from ViewLayers.ToString(). For example,
                // ViewLayers.Modal uses a sorting layer named "Modal".
                canvases[i].sortingLayerName = layer.ToString();
            }

            Renderer[] renderers = viewInstance.GetComponentsInChildren<Renderer>();
            for (int i = 0; i < renderers.Length; i++)
            {
                // Renderers under the view (not only canvases) get the same sorting layer, so they
                // draw with the layer.
                renderers[i].sortingLayerName = layer.ToString();
            }

            // Spawn everything & initialize stuff
            if (view == null)
            {
                // A view object given by the caller is kept. Otherwise the IView component on the
                // instance root is used, and CreateView is the last resort.
                view = viewInstance.GetComponent(typeof(IView)) as IView;
            }

            if(view == null)
            {
                view = CreateView(type);
            }

            // Init receives the request's info before Visual is assigned.
            view.Init(viewInfo);
            view.Visual = viewInstance;
            views.Add(view);

            if(OnViewLoaded != null)
            {
                OnViewLoaded(view);
            }

            // Play intro animation and wait
            yield return Instance.StartCoroutine(view.Intro());

            if (layer == ViewLayers.Main)
            {
                mainView = view;
                currentMainViewType = view.GetType();
                blocking = null;
            }

            viewsInTransition.Remove(view.GetType());

            if(OnShowedView != null)
            {
                OnShowedView(view, viewInfo);
            }
        }

        public static void CloseView(IView view)
        {
            // Views not in the set, the main view and views already transitioning are all ignored.
            if(!views.Contains(view)) { return; }
            if (mainView == view) { return; } // Don't close main view.

            if (viewsInTransition.Contains(view.GetType()))
            {
                // Already transitioning
                return;
            }

            viewsInTransition.Add(view.GetType());
            // The event reports the latest request's info, not the info this view was shown with.
            Instance.StartCoroutine(CloseViewAsync(view, currenViewInfo));
        }

        /// <summary>
        /// Skips Outro and the transition check. With no main view, it first stops any running
        /// Main-layer show before destroying; otherwise it refuses to close the main view.
        /// </summary>
        public static void ForceClose(IView view)
        {
            if(mainView == null)
            {
                if(blocking != null) { Instance.StopCoroutine(blocking); blocking = null; }
                Close(view, currenViewInfo);
                return;
            }

            if(mainView == view) { return; }
            Close(view, currenViewInfo);
        }

        /// <summary>
        /// Used both by CloseView and by ShowViewAsync when replacing the main view.
        /// </summary>
        private static IEnumerator CloseViewAsync(IView view, IViewInfo viewInfo)
        {
            // If this is a preloaded view, remove it from the preloaded set
            RemovePreloadedView(view);

            yield return Instance.StartCoroutine(view.Outro());

            Close(view, viewInfo);
        }

        /// Closes a view: removes it from the preloaded set and destroys its visual.
        private static void Close(IView view, IViewInfo viewInfo)
        {
            RemovePreloadedView(view);

            // Check if there is a keyboard active and hide it as it shouldn't stay on screen if there is no longer an object to type in it's input area.
            if (Manager<TextInputManager>.Instance.keyboardIsActive)
            {
                // Hides an active on-screen keyboard on every close, whatever view is closing.
                Manager<TextInputManager>.Instance.Hide();
            }

            if (mainView == view)
            {
                mainView = null;
            }

            // A non-permanent view drops its cached prefab, so its next show loads from Resources
            // again. Permanent views keep it.
            if(!view.Permanent)
            {
                ViewLoader loader = GetLoader(view.GetType());
                if (loader != null)
                {
                    loader.visual = null;
                }
            }

            views.Remove(view);

            // The instance is destroyed at once. The full GC and UnloadUnusedAssets below then run
            // on every close, after the cached prefab reference has been released.
            GameObject.DestroyImmediate(view.Visual);

            view.Visual = null;
            System.GC.Collect();
            Resources.UnloadUnusedAssets();

            // This clears the mark set by CloseView. It also clears a mark set when this type was
            // being shown.
            viewsInTransition.Remove(view.GetType());

            if(OnClosedView != null)
            {
                OnClosedView(view, viewInfo);
            }
        }

        /// Removes the specified view from the preloaded view dictionary entirely - particularly used for when a
        /// preloaded view is used.
        private static void RemovePreloadedView(IView view)
		{
			// Entries are keyed by runtime type, so the view's exact class must match the type
			// that was preloaded.
			Type type = view.GetType ();
			if (preloadedViewsByType.ContainsKey (type))
				preloadedViewsByType.Remove (type);
		}

        /// Closes all open views of the specified type.
        /// Mostly used to close popups from a prompt etc.
        public static void CloseAllViewOfType<T>() where T : IView
        {
            foreach (IView view in views)
            {
                if (!typeof(T).IsAssignableFrom(view.GetType())) { continue; }
                // CloseView skips the main view and views already transitioning, so those stay
                // open.
                CloseView(view);
            }
        }

        public static void ForceCloseAllViewOfType<T>() where T : IView
        {
            // A snapshot is taken because Close removes each view from the set immediately. Unlike
            // CloseView, this path also closes the main view and passes null info.
            List<IView> viewsOfType = views.Where( x => (typeof(T).IsAssignableFrom(x.GetType()))).ToList();
            for(int i = viewsOfType.Count-1; i >= 0; i--)
            {
                Close( viewsOfType[i], null );
            }
        }

        public static void CloseAllViewOfLayer(ViewLayers layerType)
        {
            Transform con;
            layers.TryGetValue(layerType, out con);

            if (con.childCount > 0)
            {
                // Finds IView components on the layer's active descendants. Views created by
                // CreateView as components live on this manager's GameObject, so they are not
                // found here.
                IView[] layerViews = con.GetComponentsInChildren<IView>();

                foreach (IView view in layerViews)
                {
                    CloseView(view);
                }
            }
        }

        public static T GetInstance<T>() where T : IView
        {
            foreach (IView view in views)
            {
                if (typeof(T).IsAssignableFrom(view.GetType()))
                {
                    // Returns the first match in HashSet order, which is not defined when several
                    // views match.
                    return (T)view;
                }
            }

            Type type = typeof(T);
            if(preloadedViewsByType.ContainsKey(type))
            {
                ObjectPoolController.ObjectPool pool = ObjectPoolController.GetPool(preloadedViewsByType[type].viewPrefab.GetComponent(typeof(PoolableObject)) as PoolableObject);
                // With no live view, this falls back to the first inactive pooled instance of a
                // preloaded prefab. That object has not been initialised and is not in views.
                return pool.GetInactiveObjects()[0].GetComponent<T>();
            }

            return default(T);
        }

        public static T GetPreloadedInstance<T>() where T : IView
        {
            Type type = typeof(T);
            if(preloadedViewsByType.ContainsKey(type))
            {
                ObjectPoolController.ObjectPool pool = ObjectPoolController.GetPool(preloadedViewsByType[type].viewPrefab.GetComponent(typeof(PoolableObject)) as PoolableObject);
                return pool.GetInactiveObjects()[0].GetComponent<T>();
            }

            return default(T);
        }

        /// <summary>
        /// Unlike the generic version, this has no preload fallback.
        /// </summary>
        public static IView GetInstance(Type type)
        {
            foreach (IView view in views)
            {
                if (type.IsAssignableFrom(view.GetType()))
                {
                    return view;
                }
            }

            return null;
        }

        public static T[] GetInstances<T>() where T : IView
        {
            List<T> instances = new List<T>();
            foreach (IView view in views)
            {
                if (typeof(T).IsAssignableFrom(view.GetType()))
                {
                    instances.Add((T)view);
                }
            }

            return instances.ToArray();
        }

        public static IView[] GetInstances(Type type)
        {
            List<IView> instances = new List<IView>();
            foreach (IView view in views)
            {
                if (type.IsAssignableFrom(view.GetType()))
                {
                    instances.Add(view);
                }
            }

            return instances.ToArray();
        }

        private static IView CreateView(Type type)
        {
            IView view = null;
            if(typeof(MonoBehaviour).IsAssignableFrom(type))
            {
                // MonoBehaviour views are attached to this manager's GameObject, not to the view's
                // visual.
                view = Instance.gameObject.AddComponent(type) as IView;
            }
            else if(typeof(ScriptableObject).IsAssignableFrom(type))
            {
                view = ScriptableObject.CreateInstance(type) as IView;
            }
            else
            {
                // Plain classes need a public parameterless constructor for Activator to create
                // them.
                view = Activator.CreateInstance(type) as IView;
            }
            return view;
        }

        private static IView CreateView<T>() where T : IView
        {
            IView view = null;
            if(typeof(MonoBehaviour).IsAssignableFrom(typeof(T)))
            {
                view = Instance.gameObject.AddComponent(typeof(T)) as IView;
            }
            else if(typeof(ScriptableObject).IsAssignableFrom(typeof(T)))
            {
                view = ScriptableObject.CreateInstance(typeof(T)) as IView;
            }
            else
            {
                // Same three routes as CreateView(Type), but with the generic Activator call for
                // plain classes.
                view = Activator.CreateInstance<T>();
            }
            return view;
        }

        ///Moves the child gameObject to inside the parent and resets the position to 0,0,0 for both.
        ///Sets the same layer of the child as the parent.
        private static void SetParentAndAlign(GameObject child, GameObject parent)
        {
            if (parent != null)
            {
                // worldPositionStays is false, so the child keeps its local values, which are then
                // reset below.
                child.transform.SetParent(parent.transform, false);
                RectTransform childRectTransform = child.transform as RectTransform;

                if (childRectTransform != null)
                {
                    childRectTransform.anchoredPosition = Vector2.zero;
                    // Anchors at 0 and 1 with a zero sizeDelta make the rect match its parent's
                    // size exactly. The layer children and every view use this to fill their
                    // parent.
                    childRectTransform.anchorMin = Vector2.zero;
                    childRectTransform.anchorMax = Vector2.one;
                    childRectTransform.sizeDelta = Vector2.zero;
                    Vector3 pos = childRectTransform.localPosition;
                    pos.z = 0;
                    childRectTransform.localPosition = pos;
                }
                else
                    child.transform.localPosition = Vector3.zero;

                child.transform.localRotation = Quaternion.identity;
                child.transform.localScale = Vector3.one;
                // Copies the parent's layer only to the root child; its descendants keep their own
                // layers.
                child.layer = parent.layer;
            }
        }
    }
}
