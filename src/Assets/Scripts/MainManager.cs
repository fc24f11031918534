/*
 * Bootstraps the front end from one scene object: Awake starts the engine, records the thread it
 * runs on, adds the shared service components, looks up scene objects by name and publishes all of
 * them through static properties that other scripts read. Start holds back the main menu until a
 * resolution resetter reports success, and OnDisable stops the engine that Awake started. Engine
 * fatal errors and log messages are sent to the Unity console. GlobalObjectPool is a static front
 * for the pool that Awake creates.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Diagnostics;

class MainManager : ExtendedBehaviour
{
    public readonly static bool IsStoryModeEnabled = false;

    public static System.Threading.Thread FrontEndThread { get; private set; }
    public static UIScaleManager UIScaleManager { get; private set; }
    public static ActionQueue ActionQueue { get; private set; }
    public static MouseDevice Mouse { get; private set; }
    public static ResourceManager ResourceManager { get; private set; }
    public static AudioManager AudioManager { get; private set; }

    static Canvas UserReportFormCanvas;

    /// <summary>
    /// Reads the enabled flag of the canvas that Awake looked up, so it needs Awake to have run
    /// first.
    /// </summary>
    public static bool IsShowingFeedbackForm()
    {
        return UserReportFormCanvas.enabled;
    }

    public static EventSystem EventSystem { get; private set; }

    public static Camera MainCamera { get; private set; }
    public static CameraPool CameraPool { get; private set; }

    private void Awake()
    {
        // Awake runs on Unity's main thread, so this holds the thread that front-end objects
        // belong to.
        FrontEndThread = System.Threading.Thread.CurrentThread;

        Main.Start();

        Telmetra.StarDynasties.FrontEnd.Logging.LoggingHelper.Initialize();

        UIScaleManager = gameObject.AddComponent<UIScaleManager>();

        GameObject go = new GameObject("Object Pool");
        go.SetParent(gameObject);
        // Before this assignment, GlobalObjectPool.Get returns null and Release does nothing, so
        // pooled objects can only be handed out after this line.
        _GlobalObjectPool = go.AddComponent<PooledBehaviourByTypePool>();

        // GameObject.Find returns null when no active object has the name, so the scene needs
        // active objects named Camera, EventSystem and UserReportForm, or the GetComponent calls
        // throw.
        MainCamera = GameObject.Find("Camera").GetComponent<Camera>();
        CameraPool = new GameObject(
            "Camera Pool",
            typeof(CameraPool)
            ).GetComponent<CameraPool>();

        EventSystem = GameObject.Find("EventSystem").GetComponent<EventSystem>();

        ActionQueue = gameObject.AddComponent<ActionQueue>();

        Mouse = gameObject.AddComponent<MouseDevice>();

        ResourceManager = new ResourceManager();

        AudioManager = gameObject.AddComponent<AudioManager>();

        UserReportFormCanvas = GameObject.Find("UserReportForm").GetComponent<Canvas>();
        
        // These subscriptions are never removed here, so the handlers stay attached for as long as
        // the engine raises these events.
        Error.FatalError += OnFatalError;
        Error.ExternalLogMessage += ExternalLogMessage;
    }

    private void Start()
    {
        var go = new GameObject("Resolution Resetter");
        var resetter = go.AddComponent<ResolutionResetter>();
        // The main menu prefab is only instantiated from this callback, so it appears only after
        // the resetter reports success.
        resetter.ResolutionSetSuccessful += MainManager_ResolutionSetSuccessful;
    }

    private void OnDisable()
    {   
        // Unity calls OnDisable when the component is disabled and also when it is destroyed, so
        // both cases stop the engine that Awake started.
        Main.Stop();
    }

    void MainManager_ResolutionSetSuccessful()
    {
        UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Menu/MainMenu"));
    }

    void OnFatalError(object sender, Error.FatalErrorEventArgs e)
    {
        Debug.LogError(e.Message + System.Environment.NewLine + e.StackTrace);
    }
    void ExternalLogMessage(object sender, Error.LogMessageEventArgs e)
    {
        Debug.Log(e.Message);
    }

    static PooledBehaviourByTypePool _GlobalObjectPool = null;
    public static class GlobalObjectPool
    {
        public static void RegisterCustomInitializer<T>(Func<T> customInitializer)
        {
            // This forwards without a null check, so it must not be called before Awake has
            // created the pool.
            _GlobalObjectPool.RegisterCustomInitializer<T>(customInitializer);
        }
        public static T Get<T>(GameObject parent = null)
            where T : PooledBehaviour
        {
            if (_GlobalObjectPool == null)
                return null;
            return _GlobalObjectPool.Get<T>(parent);
        }
        public static void Release(PooledBehaviour pooledObject)
        {
            if (_GlobalObjectPool != null)
                _GlobalObjectPool.Release(pooledObject);
        }
        public static bool IsUsedPooledObject(ExtendedBehaviour pooledObject)
        {
            if (_GlobalObjectPool == null)
                return false;
            // Any ExtendedBehaviour that is not a PooledBehaviour reaches the pool as null.
            return _GlobalObjectPool.IsUsedPooledObject(pooledObject as PooledBehaviour);
        }
    }
}
