// SHAPE (to be replaced): core
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() => 0;
        public static void Destroy(Object obj) { }
        public static void Destroy(Object obj, float t) { }
        public static void DestroyImmediate(Object obj) { }
        public static void DontDestroyOnLoad(Object target) { }
        public static Object Instantiate(Object original) => null;
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => null;
        public static Object Instantiate(Object original, Transform parent) => null;
        public static T Instantiate<T>(T original) where T : Object => null;
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => null;
        public static T Instantiate<T>(T original, Transform parent) where T : Object => null;
        public static Object FindObjectOfType(Type type) => null;
        public static T FindObjectOfType<T>() where T : Object => null;
        public static Object[] FindObjectsOfType(Type type) => null;
        public static T[] FindObjectsOfType<T>() where T : Object => null;
        public static implicit operator bool(Object exists) => exists is not null;
        public static bool operator ==(Object x, Object y) => ReferenceEquals(x, y);
        public static bool operator !=(Object x, Object y) => !ReferenceEquals(x, y);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => 0;
    }

    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public class Component : Object
    {
        public Transform transform => null;
        public GameObject gameObject => null;
        public string tag { get; set; }
        public bool CompareTag(string tag) => false;
        public T GetComponent<T>() => default;
        public Component GetComponent(Type type) => null;
        public Component GetComponent(string type) => null;
        public T GetComponentInChildren<T>() => default;
        public T GetComponentInChildren<T>(bool includeInactive) => default;
        public Component GetComponentInChildren(Type t) => null;
        public Component GetComponentInChildren(Type t, bool includeInactive) => null;
        public Component GetComponentInParent(Type t) => null;
        public T[] GetComponentsInChildren<T>() => null;
        public T[] GetComponentsInChildren<T>(bool includeInactive) => null;
        public Component[] GetComponentsInChildren(Type t) => null;
        public Component[] GetComponentsInChildren(Type t, bool includeInactive) => null;
        public T GetComponentInParent<T>() => default;
        public T[] GetComponentsInParent<T>() => null;
        public T[] GetComponents<T>() => null;
        public Component[] GetComponents(Type type) => null;
        public void SendMessage(string methodName) { }
        public void SendMessage(string methodName, object value) { }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { }
        public void SendMessage(string methodName, SendMessageOptions options) { }
        public void BroadcastMessage(string methodName) { }
        public void BroadcastMessage(string methodName, object parameter) { }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { }
        public void SendMessageUpwards(string methodName) { }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; }
        public bool isActiveAndEnabled => false;
    }

    public class MonoBehaviour : Behaviour
    {
        public bool useGUILayout { get; set; }
        public Coroutine StartCoroutine(IEnumerator routine) => null;
        public Coroutine StartCoroutine(string methodName) => null;
        public Coroutine StartCoroutine(string methodName, object value) => null;
        public void StopCoroutine(IEnumerator routine) { }
        public void StopCoroutine(Coroutine routine) { }
        public void StopCoroutine(string methodName) { }
        public void StopAllCoroutines() { }
        public void Invoke(string methodName, float time) { }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { }
        public void CancelInvoke() { }
        public void CancelInvoke(string methodName) { }
        public bool IsInvoking(string methodName) => false;
        public bool IsInvoking() => false;
        public static void print(object message) { }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => null;
        public static ScriptableObject CreateInstance(Type type) => null;
    }

    public sealed class GameObject : Object
    {
        public GameObject() { }
        public GameObject(string name) { }
        public GameObject(string name, params Type[] components) { }
        public Transform transform => null;
        public GameObject gameObject => this;
        public bool activeSelf => false;
        public bool activeInHierarchy => false;
        public bool active { get; set; }
        public int layer { get; set; }
        public string tag { get; set; }
        public bool isStatic { get; set; }
        public void SetActive(bool value) { }
        public bool CompareTag(string tag) => false;
        public T GetComponent<T>() => default;
        public Component GetComponent(Type type) => null;
        public Component GetComponent(string type) => null;
        public T GetComponentInChildren<T>() => default;
        public T GetComponentInChildren<T>(bool includeInactive) => default;
        public Component GetComponentInChildren(Type t) => null;
        public Component GetComponentInChildren(Type t, bool includeInactive) => null;
        public Component GetComponentInParent(Type t) => null;
        public T[] GetComponentsInChildren<T>() => null;
        public T[] GetComponentsInChildren<T>(bool includeInactive) => null;
        public Component[] GetComponentsInChildren(Type t) => null;
        public Component[] GetComponentsInChildren(Type t, bool includeInactive) => null;
        public T GetComponentInParent<T>() => default;
        public T[] GetComponents<T>() => null;
        public Component[] GetComponents(Type type) => null;
        public T AddComponent<T>() where T : Component => null;
        public Component AddComponent(Type componentType) => null;
        public void SendMessage(string methodName) { }
        public void SendMessage(string methodName, object value) { }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { }
        public void SendMessage(string methodName, SendMessageOptions options) { }
        public void BroadcastMessage(string methodName) { }
        public void BroadcastMessage(string methodName, object parameter) { }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { }
        public static GameObject Find(string name) => null;
        public static GameObject FindWithTag(string tag) => null;
        public static GameObject FindGameObjectWithTag(string tag) => null;
        public static GameObject[] FindGameObjectsWithTag(string tag) => null;
    }

    public class Transform : Component, IEnumerable
    {
        public Vector3 position { get; set; }
        public Vector3 localPosition { get; set; }
        public Quaternion rotation { get; set; }
        public Quaternion localRotation { get; set; }
        public Vector3 eulerAngles { get; set; }
        public Vector3 localEulerAngles { get; set; }
        public Vector3 localScale { get; set; }
        public Vector3 lossyScale => default;
        public Transform parent { get; set; }
        public Transform root => null;
        public Vector3 up { get; set; }
        public Vector3 right { get; set; }
        public Vector3 forward { get; set; }
        public int childCount => 0;
        public void SetParent(Transform p) { }
        public void SetParent(Transform parent, bool worldPositionStays) { }
        public Transform GetChild(int index) => null;
        public Transform Find(string n) => null;
        public Transform FindChild(string n) => null;
        public void Rotate(Vector3 eulers) { }
        public void Rotate(Vector3 eulers, Space relativeTo) { }
        public void Rotate(float xAngle, float yAngle, float zAngle) { }
        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) { }
        public void Rotate(Vector3 axis, float angle) { }
        public void Rotate(Vector3 axis, float angle, Space relativeTo) { }
        public void RotateAround(Vector3 point, Vector3 axis, float angle) { }
        public void Translate(Vector3 translation) { }
        public void Translate(Vector3 translation, Space relativeTo) { }
        public void Translate(float x, float y, float z) { }
        public void LookAt(Transform target) { }
        public void LookAt(Vector3 worldPosition) { }
        public void LookAt(Vector3 worldPosition, Vector3 worldUp) { }
        public Vector3 TransformPoint(Vector3 position) => default;
        public Vector3 InverseTransformPoint(Vector3 position) => default;
        public Vector3 TransformDirection(Vector3 direction) => default;
        public Vector3 InverseTransformDirection(Vector3 direction) => default;
        public void DetachChildren() { }
        public void SetAsFirstSibling() { }
        public void SetAsLastSibling() { }
        public bool IsChildOf(Transform parent) => false;
        public IEnumerator GetEnumerator() => null;
    }

    public enum Space { World = 0, Self = 1 }

    public class Time
    {
        public static float time => 0;
        public static float deltaTime => 0;
        public static float unscaledDeltaTime => 0;
        public static float unscaledTime => 0;
        public static float fixedDeltaTime { get; set; }
        public static float timeScale { get; set; }
        public static float timeSinceLevelLoad => 0;
        public static float realtimeSinceStartup => 0;
        public static float smoothDeltaTime => 0;
        public static int frameCount => 0;
        public static float maximumDeltaTime { get; set; }
    }

    public class Debug
    {
        public static void Log(object message) { }
        public static void Log(object message, Object context) { }
        public static void LogWarning(object message) { }
        public static void LogWarning(object message, Object context) { }
        public static void LogError(object message) { }
        public static void LogError(object message, Object context) { }
        public static void LogException(Exception exception) { }
        public static void LogFormat(string format, params object[] args) { }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void Break() { }
        public static bool isDebugBuild => false;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109, N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127, Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262, Keypad7 = 263, Keypad8 = 264, Keypad9 = 265,
        KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325,
        JoystickButton0 = 330, JoystickButton1 = 331, JoystickButton2 = 332, JoystickButton3 = 333, JoystickButton4 = 334, JoystickButton5 = 335, JoystickButton6 = 336, JoystickButton7 = 337, JoystickButton8 = 338, JoystickButton9 = 339,
    }

    public class Input
    {
        public static bool GetKey(KeyCode key) => false;
        public static bool GetKey(string name) => false;
        public static bool GetKeyDown(KeyCode key) => false;
        public static bool GetKeyDown(string name) => false;
        public static bool GetKeyUp(KeyCode key) => false;
        public static bool GetKeyUp(string name) => false;
        public static float GetAxis(string axisName) => 0;
        public static float GetAxisRaw(string axisName) => 0;
        public static bool GetButton(string buttonName) => false;
        public static bool GetButtonDown(string buttonName) => false;
        public static bool GetButtonUp(string buttonName) => false;
        public static bool GetMouseButton(int button) => false;
        public static bool GetMouseButtonDown(int button) => false;
        public static bool GetMouseButtonUp(int button) => false;
        public static Vector3 mousePosition => default;
        public static bool anyKey => false;
        public static bool anyKeyDown => false;
        public static string inputString => null;
        public static string[] GetJoystickNames() => null;
        public static int touchCount => 0;
        public static Touch GetTouch(int index) => default;
        public static Touch[] touches => null;
        public static void ResetInputAxes() { }
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17,
        PS4 = 25, XboxOne = 27, Switch = 32,
    }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8, Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17, Hugarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42, Hungarian = 18,
    }

    public class Application
    {
        public static int loadedLevel => 0;
        public static string loadedLevelName => null;
        public static int levelCount => 0;
        public static bool isLoadingLevel => false;
        public static void LoadLevel(int index) { }
        public static void LoadLevel(string name) { }
        public static AsyncOperation LoadLevelAsync(int index) => null;
        public static AsyncOperation LoadLevelAsync(string levelName) => null;
        public static void LoadLevelAdditive(int index) { }
        public static void LoadLevelAdditive(string name) { }
        public static string persistentDataPath => null;
        public static string dataPath => null;
        public static string streamingAssetsPath => null;
        public static RuntimePlatform platform => default;
        public static SystemLanguage systemLanguage => default;
        public static bool isEditor => false;
        public static bool isPlaying => false;
        public static bool isMobilePlatform => false;
        public static bool isFocused => false;
        public static string version => null;
        public static int targetFrameRate { get; set; }
        public static bool runInBackground { get; set; }
        public static void Quit() { }
        public static bool HasProLicense() => false;
        public static void OpenURL(string url) { }
        public static bool CanStreamedLevelBeLoaded(int levelIndex) => false;
        public static bool CanStreamedLevelBeLoaded(string levelName) => false;
    }

    public class PlayerPrefs
    {
        public static void SetInt(string key, int value) { }
        public static int GetInt(string key) => 0;
        public static int GetInt(string key, int defaultValue) => 0;
        public static void SetFloat(string key, float value) { }
        public static float GetFloat(string key) => 0;
        public static float GetFloat(string key, float defaultValue) => 0;
        public static void SetString(string key, string value) { }
        public static string GetString(string key) => null;
        public static string GetString(string key, string defaultValue) => null;
        public static bool HasKey(string key) => false;
        public static void DeleteKey(string key) { }
        public static void DeleteAll() { }
        public static void Save() { }
    }

    public sealed class Screen
    {
        public static int width => 0;
        public static int height => 0;
        public static float dpi => 0;
        public static bool fullScreen { get; set; }
        public static Resolution currentResolution => default;
        public static Resolution[] resolutions => null;
        public static void SetResolution(int width, int height, bool fullscreen) { }
        public static bool showCursor { get; set; }
        public static int sleepTimeout { get; set; }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    public class Cursor
    {
        public static bool visible { get; set; }
        public static CursorLockMode lockState { get; set; }
    }

    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }

    public sealed class AsyncOperation : YieldInstruction
    {
        public bool isDone => false;
        public float progress => 0;
        public bool allowSceneActivation { get; set; }
        public int priority { get; set; }
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { public WaitForSeconds(float seconds) { } }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public class WaitForSecondsRealtime : CustomYieldInstruction { public WaitForSecondsRealtime(float time) { } public override bool keepWaiting => false; }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => false;
        public void Reset() { }
    }
    public sealed class WWW : CustomYieldInstruction
    {
        public WWW(string url) { }
        public string text => null;
        public string error => null;
        public bool isDone => false;
        public override bool keepWaiting => false;
    }

    public sealed class Resources
    {
        public static Object Load(string path) => null;
        public static Object Load(string path, Type systemTypeInstance) => null;
        public static T Load<T>(string path) where T : Object => null;
        public static Object[] LoadAll(string path) => null;
        public static Object[] LoadAll(string path, Type systemTypeInstance) => null;
        public static T[] LoadAll<T>(string path) where T : Object => null;
        public static AsyncOperation UnloadUnusedAssets() => null;
        public static void UnloadAsset(Object assetToUnload) { }
    }

    public sealed class TextAsset : Object
    {
        public string text => null;
        public byte[] bytes => null;
    }

    public sealed class SystemInfo
    {
        public static string deviceUniqueIdentifier => null;
        public static string deviceName => null;
        public static string operatingSystem => null;
        public static DeviceType deviceType => default;
    }

    public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }


    // ---- attributes ----
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    public class PropertyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
    [AttributeUsage(AttributeTargets.Field)] public class MultilineAttribute : PropertyAttribute { public MultilineAttribute() { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type requiredComponent) { } public RequireComponent(Type requiredComponent, Type requiredComponent2) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } public int order { get; set; } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute { }
}
