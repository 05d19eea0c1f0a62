// Stand-in for the Unity engine (namespace UnityEngine): only the members the game's scripts call,
// behaving as Unity does where the scripts depend on it (object lifetime and "== null" on a
// destroyed object, the lifecycle calls by method name, coroutines, time, maths, PlayerPrefs, WWW).
// Nothing is rendered. Engine (at the end of this file) is the frame-stepping API for hosts and tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool mDestroyed;
        string mName = string.Empty;

        public virtual string name { get { return mName; } set { mName = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.mDestroyed; }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }

        public override int GetHashCode() { return base.GetHashCode(); }

        public override string ToString() { return name; }

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in Engine.sObjects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.mComponents)
                    if (type.IsInstanceOfType(c) && !c.mDestroyed) return c;
            }
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectOfType(typeof(T)) as T; }

        /// <summary>
        /// Does nothing in this stub, unlike Unity, which keeps the object alive when a new scene
        /// is loaded.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        /// <summary>
        /// Destruction happens at once here: OnDestroy runs and "== null" turns true inside this
        /// call, unlike Unity, which delays the destruction until after the current frame's Update
        /// loop.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            if (obj is GameObject go) go.DestroyTree();
            else if (obj is Component c) c.DestroyComponent();
            else obj.mDestroyed = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> mComponents = new List<Component>();
        internal bool mActiveSelf = true;
        readonly Transform mTransform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            mTransform = new Transform();
            mTransform.mGameObject = this;
            mComponents.Add(mTransform);
            Engine.sObjects.Add(this);
        }

        public Transform transform { get { return mTransform; } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public bool activeSelf { get { return mActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (mDestroyed || !mActiveSelf) return false;
                Transform parent = mTransform.parent;
                return ReferenceEquals(parent, null) || parent.gameObject.activeInHierarchy;
            }
        }

        /// <summary>
        /// OnEnable and OnDisable are never called in this stub, unlike Unity, which calls them
        /// whenever an object is activated or deactivated. Activation here only sends Awake to
        /// components that have not had it yet.
        /// </summary>
        public void SetActive(bool value)
        {
            mActiveSelf = value;
            if (value && activeInHierarchy) Engine.AwakeTree(this);
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in mComponents)
                if (type.IsInstanceOfType(c) && !c.mDestroyed) return c;
            return null;
        }

        /// <summary>
        /// Inactive children and their components are included here, unlike Unity, whose
        /// GetComponentsInChildren skips inactive objects unless it is asked to include them.
        /// </summary>
        public T[] GetComponentsInChildren<T>() where T : Component
        {
            List<T> list = new List<T>();
            foreach (Component c in mComponents) if (c is T t) list.Add(t);
            foreach (Transform child in mTransform.mChildren) list.AddRange(child.gameObject.GetComponentsInChildren<T>());
            return list.ToArray();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.mGameObject = this;
            mComponents.Add(c);
            if (activeInHierarchy) Engine.AwakeComponent(c);
            return c;
        }

        public static GameObject Find(string name)
        {
            return Engine.sObjects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }

        internal void DestroyTree()
        {
            foreach (Transform child in mTransform.mChildren.ToArray()) child.gameObject.DestroyTree();
            foreach (Component c in mComponents.ToArray()) c.DestroyComponent();
            mDestroyed = true;
            if (!ReferenceEquals(mTransform.parent, null)) mTransform.parent.mChildren.Remove(mTransform);
            Engine.sObjects.Remove(this);
        }
    }

    public class Component : Object
    {
        internal GameObject mGameObject;
        internal bool mAwoken;
        internal bool mStarted;

        public GameObject gameObject { get { return mGameObject; } }
        public Transform transform { get { return mGameObject.transform; } }
        public Collider collider { get { return mGameObject.collider; } }
        public Rigidbody rigidbody { get { return mGameObject.rigidbody; } }
        public override string name { get { return mGameObject.name; } set { mGameObject.name = value; } }

        public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }

        internal void DestroyComponent()
        {
            if (mDestroyed) return;
            if (mAwoken) Engine.Call(this, "OnDestroy");
            mDestroyed = true;
            mGameObject.mComponents.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine co = new Coroutine(this, routine);
            Engine.sCoroutines.Add(co);
            co.Resume();
            return co;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine co in Engine.sCoroutines.Where(c => c.mOwner == this)) co.mDone = true;
        }
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour mOwner;
        readonly IEnumerator mRoutine;
        object mWaitFor;
        float mResumeTime;
        int mLastFrame = -1;
        internal bool mDone;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            mOwner = owner;
            mRoutine = routine;
        }

        internal bool Ready
        {
            get
            {
                if (mDone || mLastFrame == Time.frameCount) return false;
                if (mWaitFor is WaitForSeconds) return Time.time >= mResumeTime;
                if (mWaitFor is Coroutine co) return co.mDone;
                if (mWaitFor is WWW www) return www.isDone;
                return true;
            }
        }

        internal void Resume()
        {
            if (mOwner.mDestroyed) { mDone = true; return; }
            mLastFrame = Time.frameCount;
            bool more;
            try { more = mRoutine.MoveNext(); }
            catch (Exception e) { Engine.Report(e); more = false; }
            if (!more) { mDone = true; return; }
            mWaitFor = mRoutine.Current;
            if (mWaitFor is WaitForSeconds w) mResumeTime = Time.time + w.mSeconds;
            else if (mWaitFor is IEnumerator nested) mWaitFor = mOwner.StartCoroutine(nested);
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float mSeconds;
        public WaitForSeconds(float seconds) { mSeconds = seconds; }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> mChildren = new List<Transform>();
        Transform mParent;
        Vector3 mLocalPosition = Vector3.zero;
        Quaternion mLocalRotation = Quaternion.identity;

        public Transform parent
        {
            get { return mParent; }
            set { SetParent(value); }
        }

        /// <summary>
        /// The local position and rotation are kept, so the world position changes with the new
        /// parent, unlike Unity, where SetParent and the parent setter keep the world position by
        /// default.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            if (!ReferenceEquals(mParent, null)) mParent.mChildren.Remove(this);
            mParent = newParent;
            if (!ReferenceEquals(newParent, null))
            {
                newParent.mChildren.Add(this);
                if (gameObject.activeInHierarchy) Engine.AwakeTree(gameObject);
            }
        }

        public int childCount { get { return mChildren.Count; } }
        public Transform GetChild(int index) { return mChildren[index]; }

        public Vector3 localPosition { get { return mLocalPosition; } set { mLocalPosition = value; } }
        public Quaternion localRotation { get { return mLocalRotation; } set { mLocalRotation = value; } }

        /// <summary>
        /// Only the parents' positions and rotations apply here, unlike Unity, whose world position
        /// also scales the local position by the parents' scales.
        /// </summary>
        public Vector3 position
        {
            get { return ReferenceEquals(mParent, null) ? mLocalPosition : mParent.position + mParent.rotation * mLocalPosition; }
            set { mLocalPosition = ReferenceEquals(mParent, null) ? value : Quaternion.Inverse(mParent.rotation) * (value - mParent.position); }
        }

        public Quaternion rotation
        {
            get { return ReferenceEquals(mParent, null) ? mLocalRotation : mParent.rotation * mLocalRotation; }
            set { mLocalRotation = ReferenceEquals(mParent, null) ? value : Quaternion.Inverse(mParent.rotation) * value; }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(dir);
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
    }

    /// <summary>Moves its object by velocity every frame.</summary>
    public class Rigidbody : Component
    {
        /// <summary>
        /// Engine.Step only adds velocity times deltaTime, with no gravity, mass, drag or
        /// collisions, unlike Unity, whose rigidbodies fall under gravity by default.
        /// </summary>
        public Vector3 velocity;
    }

    /// <summary>An axis-aligned box of size around its object's position. A trigger calls
    /// OnTriggerEnter on its object's components when another collider's object enters the box.</summary>
    public class Collider : Component
    {
        public bool isTrigger;
        public Vector3 size = Vector3.one;
        internal readonly HashSet<Collider> mInside = new HashSet<Collider>();

        /// <summary>
        /// Only the other object's position is tested against the box, unlike Unity, where trigger
        /// events come from overlapping collider volumes. This stub also never sends OnTriggerExit.
        /// </summary>
        internal bool Contains(Vector3 point)
        {
            Vector3 d = point - transform.position;
            return Mathf.Abs(d.x) <= size.x / 2f && Mathf.Abs(d.y) <= size.y / 2f && Mathf.Abs(d.z) <= size.z / 2f;
        }
    }

    public class AudioClip : Object
    {
        float mLength;
        public float length { get { return mLength; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.mLength = frequency > 0 ? (float)lengthSamples / frequency : 0f;
            return clip;
        }
    }

    /// <summary>Plays nothing: a clip counts as playing for its length of game time.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        float mEndTime = -1f;

        public bool isPlaying { get { return mEndTime >= 0f && (loop || Time.time < mEndTime); } }

        public void Play()
        {
            if (clip == null) return;
            mEndTime = Time.time + clip.length;
        }

        public void Stop() { mEndTime = -1f; }

        public void PlayOneShot(AudioClip oneShot)
        {
            if (oneShot != null) mEndTime = Math.Max(mEndTime, Time.time + oneShot.length);
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    /// <summary>Holds the image bytes it was given; PNG sizes are read from the header. LoadImage
    /// takes only PNG or JPEG data.</summary>
    public class Texture2D : Texture
    {
        byte[] mBytes = new byte[0];

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public bool LoadImage(byte[] data)
        {
            bool png = data != null && data.Length >= 4 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
            if (!png && (data == null || data.Length < 2 || data[0] != 0xFF || data[1] != 0xD8)) return false;
            mBytes = data;
            // Width and height are set only from a PNG header, so JPEG data keeps the size given
            // to the constructor, unlike Unity, which resizes the texture to match the loaded
            // image.
            if (png && data.Length >= 24)
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            return true;
        }

        /// <summary>
        /// The bytes are returned as they were loaded, so JPEG data comes back as JPEG, unlike
        /// Unity, which encodes the texture's pixels as PNG.
        /// </summary>
        public byte[] EncodeToPNG() { return mBytes; }
    }

    public class Shader : Object
    {
        /// <summary>
        /// A new shader is returned for any name, unlike Unity, which returns null when no shader
        /// of that name exists.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader shader = new Shader();
            shader.name = name;
            return shader;
        }
    }

    public class Material : Object
    {
        public Shader shader;
        public Texture mainTexture;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : string.Empty;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)Activator.CreateInstance(typeof(T), true);
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 zero { get { return new Vector2(0f, 0f); } }
        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y); }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
        public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
        public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
        public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }

        public float sqrMagnitude { get { return x * x + y * y + z * z; } }
        public float magnitude { get { return (float)Math.Sqrt(sqrMagnitude); } }
        public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator *(Vector3 a, float d) { return d * a; }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
        public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < 1e-10f; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
        public override bool Equals(object o) { return o is Vector3 v && this == v; }
        public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() << 2 ^ z.GetHashCode() >> 2; }

        public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
        public static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
        public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01(t); return a + t * (b - a); }

        public static float Angle(Vector3 from, Vector3 to)
        {
            float d = (float)Math.Sqrt(from.sqrMagnitude * to.sqrMagnitude);
            if (d < 1e-15f) return 0f;
            return (float)(Math.Acos(Mathf.Clamp(Dot(from, to) / d, -1f, 1f)) * 180.0 / Math.PI);
        }

        /// <summary>
        /// Unlike Unity's SmoothDamp, this version takes no maxSpeed and does not stop an overshoot
        /// past the target, which Unity clamps back to the target.
        /// </summary>
        public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime)
        {
            smoothTime = Math.Max(0.0001f, smoothTime);
            float omega = 2f / smoothTime;
            float x = omega * Time.deltaTime;
            float exp = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
            Vector3 change = current - target;
            Vector3 temp = (currentVelocity + omega * change) * Time.deltaTime;
            currentVelocity = (currentVelocity - omega * temp) * exp;
            return target + (change + temp) * exp;
        }

        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z); }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Vector3 u = new Vector3(q.x, q.y, q.z);
            Vector3 t = 2f * Vector3.Cross(u, v);
            return v + q.w * t + Vector3.Cross(u, t);
        }

        public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

        /// <summary>Unity's order: z, then x, then y, in degrees.</summary>
        public static Quaternion Euler(Vector3 euler)
        {
            return AngleAxis(euler.y, Vector3.up) * AngleAxis(euler.x, Vector3.right) * AngleAxis(euler.z, Vector3.forward);
        }

        public static Quaternion Euler(float x, float y, float z) { return Euler(new Vector3(x, y, z)); }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            double half = angle * Math.PI / 360.0;
            Vector3 n = axis.normalized * (float)Math.Sin(half);
            return new Quaternion(n.x, n.y, n.z, (float)Math.Cos(half));
        }

        public static Quaternion LookRotation(Vector3 forward)
        {
            Vector3 f = forward.normalized;
            float yaw = (float)(Math.Atan2(f.x, f.z) * 180.0 / Math.PI);
            float pitch = (float)(-Math.Asin(Mathf.Clamp(f.y, -1f, 1f)) * 180.0 / Math.PI);
            return Euler(pitch, yaw, 0f);
        }

        public Vector3 eulerAngles
        {
            get
            {
                Vector3 f = this * Vector3.forward;
                Vector3 r = this * Vector3.right;
                float yaw = (float)(Math.Atan2(f.x, f.z) * 180.0 / Math.PI);
                float pitch = (float)(-Math.Asin(Mathf.Clamp(f.y, -1f, 1f)) * 180.0 / Math.PI);
                Vector3 flatRight = Euler(pitch, yaw, 0f) * Vector3.right;
                float roll = Vector3.Angle(flatRight, r) * (Vector3.Dot(Vector3.Cross(flatRight, r), f) < 0f ? -1f : 1f);
                return new Vector3(Repeat360(pitch), Repeat360(yaw), Repeat360(roll));
            }
        }

        static float Repeat360(float a) { a %= 360f; return a < 0f ? a + 360f : a; }

        public override string ToString() { return eulerAngles.ToString(); }
    }

    public static class Time
    {
        internal static float sTime, sDeltaTime, sRealtime;
        internal static int sFrameCount;

        public static float time { get { return sTime; } }
        public static float deltaTime { get { return sDeltaTime; } }
        public static float realtimeSinceStartup { get { return sRealtime; } }
        public static int frameCount { get { return sFrameCount; } }
        public static float timeScale = 1f;
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
        public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }
        public static float Abs(float f) { return Math.Abs(f); }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
        public static float Min(float a, float b) { return Math.Min(a, b); }
        public static float Max(float a, float b) { return Math.Max(a, b); }
    }

    public static class Random
    {
        static System.Random sRandom = new System.Random();

        public static void InitState(int seed) { sRandom = new System.Random(seed); }

        /// <summary>The upper bound is excluded, as in Unity (unless min equals max).</summary>
        public static int Range(int min, int max) { return max <= min ? min : sRandom.Next(min, max); }

        /// <summary>Both bounds are included, as in Unity.</summary>
        public static float Range(float min, float max) { return min + (float)sRandom.NextDouble() * (max - min); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    public static class Application
    {
        public static bool isEditor { get { return Engine.IsEditor; } }
        public static string persistentDataPath { get { return Engine.DataPath; } }

        /// <summary>
        /// Nothing is opened: the URL is only recorded in Engine.OpenedURLs and printed, unlike
        /// Unity, which hands it to the system.
        /// </summary>
        public static void OpenURL(string url)
        {
            Engine.OpenedURLs.Add(url);
            Console.WriteLine("Application.OpenURL: " + url);
        }

        /// <summary>
        /// The program keeps running and only Engine.QuitRequested is set, unlike Unity, which ends
        /// the player.
        /// </summary>
        public static void Quit()
        {
            Engine.QuitRequested = true;
            Console.WriteLine("Application.Quit");
        }
    }

    /// <summary>Kept in a file (prefs.txt) under persistentDataPath, written on every change and
    /// read again on the first use after Engine.Reset.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> sValues;

        static string FilePath { get { return Path.Combine(Engine.DataPath, "prefs.txt"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (sValues == null)
                {
                    sValues = new Dictionary<string, string>();
                    if (File.Exists(FilePath))
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0) sValues[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
                        }
                }
                return sValues;
            }
        }

        /// <summary>
        /// Each change is written to the file at once, unlike Unity, which keeps changes in memory
        /// until Save is called or the application quits.
        /// </summary>
        public static void SetString(string key, string value)
        {
            Values[key] = value ?? string.Empty;
            Save();
        }

        public static string GetString(string key, string defaultValue)
        {
            string value;
            return Values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Engine.DataPath);
            File.WriteAllLines(FilePath, Values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
        }

        internal static void Forget() { sValues = null; }
    }

    /// <summary>Records what OnGUI draws; a Button answers true once after the host pressed its text.</summary>
    public static class GUILayout
    {
        public static void Label(string text) { Engine.GuiLabels.Add(text); }

        public static bool Button(string text)
        {
            Engine.GuiButtons.Add(text);
            return Engine.sPressed.Remove(text);
        }
    }

    /// <summary>Reads file:// URLs (and plain paths) at once and http(s):// URLs in the background.</summary>
    public class WWW
    {
        static readonly System.Net.Http.HttpClient sClient = new System.Net.Http.HttpClient();
        byte[] mBytes;
        string mError;
        System.Threading.Tasks.Task mTask;

        public WWW(string url)
        {
            this.url = url;
            if (url != null && (url.StartsWith("http://") || url.StartsWith("https://")))
                mTask = System.Threading.Tasks.Task.Run(() => Fetch(() => sClient.GetByteArrayAsync(url).Result));
            else
                Fetch(() => File.ReadAllBytes(url != null && url.StartsWith("file://") ? new Uri(url).LocalPath : url));
        }

        void Fetch(Func<byte[]> read)
        {
            try { mBytes = read(); }
            catch (Exception e) { mError = (e.InnerException ?? e).Message; mBytes = new byte[0]; }
        }

        public string url { get; private set; }
        public bool isDone { get { return mTask == null || mTask.IsCompleted; } }
        public string error { get { return isDone ? mError : null; } }
        public byte[] bytes { get { return isDone ? mBytes : new byte[0]; } }
        public int bytesDownloaded { get { return bytes.Length; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }

        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                return t;
            }
        }
    }

    /// <summary>The Android device: prints each call and answers the default value, or what a test
    /// set in Answers under "class.method".</summary>
    public class AndroidJavaClass : IDisposable
    {
        public static readonly Dictionary<string, object> Answers = new Dictionary<string, object>();
        public static readonly List<string> Calls = new List<string>();
        readonly string mClassName;

        public AndroidJavaClass(string className) { mClassName = className; }

        public void CallStatic(string methodName, params object[] args) { Record(methodName, args); }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            Record(methodName, args);
            object answer;
            return Answers.TryGetValue(mClassName + "." + methodName, out answer) ? (T)answer : default(T);
        }

        void Record(string methodName, object[] args)
        {
            string call = mClassName + "." + methodName + "(" + string.Join(", ", args) + ")";
            Calls.Add(call);
            Console.WriteLine("AndroidJavaClass: " + call);
        }

        public void Dispose() { }
    }

    /// <summary>Play services: records the progress reported for each achievement.</summary>
    public static class Social
    {
        public static readonly Dictionary<string, double> ReportedProgress = new Dictionary<string, double>();

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            ReportedProgress[achievementID] = progress;
            Console.WriteLine("Social.ReportProgress: " + achievementID + " " + progress);
            // The callback always receives true on the next frame step, unlike Unity, where it
            // reports whether the platform accepted the progress.
            if (callback != null) Engine.Enqueue(() => callback(true));
        }
    }

    /// <summary>
    /// The frame loop for hosts and tests: Step runs one frame (time, service callbacks, Start,
    /// Update, coroutines, physics and triggers, LateUpdate, OnGUI); Run steps for a span of time;
    /// Reset empties the world.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> sObjects = new List<GameObject>();
        internal static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
        internal static readonly HashSet<string> sPressed = new HashSet<string>();
        static readonly List<KeyValuePair<float, Action>> sScheduled = new List<KeyValuePair<float, Action>>();
        static readonly Dictionary<string, MethodInfo> sMethods = new Dictionary<string, MethodInfo>();

        public static readonly List<string> OpenedURLs = new List<string>();
        public static readonly List<string> GuiLabels = new List<string>();
        public static readonly List<string> GuiButtons = new List<string>();
        public static readonly List<Exception> Exceptions = new List<Exception>();
        public static bool QuitRequested;
        public static bool IsEditor;
        public static string DataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "DRAVATRO");

        public static IEnumerable<GameObject> GameObjects { get { return sObjects.ToArray(); } }

        /// <summary>Runs the action in the next frame step (never inside the call that asked).</summary>
        public static void Enqueue(Action action) { Schedule(0f, action); }

        /// <summary>Runs the action in the first frame step after that much real time.</summary>
        public static void Schedule(float seconds, Action action)
        {
            sScheduled.Add(new KeyValuePair<float, Action>(Time.sRealtime + seconds, action));
        }

        public static void Press(string buttonText) { sPressed.Add(buttonText); }

        public static void PauseApplication(bool paused)
        {
            foreach (Component c in ActiveComponents()) Call(c, "OnApplicationPause", paused);
        }

        public static void Run(float seconds, float dt = 0.02f)
        {
            for (float t = 0f; t < seconds - 1e-4f; t += dt) Step(dt);
        }

        public static void Step(float dt = 0.02f)
        {
            Time.sFrameCount++;
            Time.sDeltaTime = dt * Time.timeScale;
            Time.sTime += Time.sDeltaTime;
            Time.sRealtime += dt;

            foreach (Component c in ActiveComponents())
                if (!c.mStarted && IsEnabled(c)) { c.mStarted = true; Call(c, "Start"); }

            List<KeyValuePair<float, Action>> due = sScheduled.Where(p => p.Key <= Time.sRealtime + 1e-5f).ToList();
            foreach (KeyValuePair<float, Action> p in due)
            {
                sScheduled.Remove(p);
                try { p.Value(); } catch (Exception e) { Report(e); }
            }

            foreach (Component c in ActiveComponents()) if (c.mStarted && IsEnabled(c)) Call(c, "Update");

            foreach (Coroutine co in sCoroutines.ToArray()) if (co.Ready) co.Resume();
            sCoroutines.RemoveAll(co => co.mDone);

            // Physics runs once per frame, after Update and coroutines, using the scaled
            // deltaTime, and FixedUpdate is never called. In Unity, physics steps on a fixed
            // timestep before Update.
            foreach (Component c in ActiveComponents()) if (c is Rigidbody rb) c.transform.position += rb.velocity * Time.deltaTime;
            CheckTriggers();

            foreach (Component c in ActiveComponents()) if (c.mStarted && IsEnabled(c)) Call(c, "LateUpdate");

            GuiLabels.Clear();
            GuiButtons.Clear();
            foreach (Component c in ActiveComponents()) if (c.mStarted && IsEnabled(c)) Call(c, "OnGUI");
        }

        /// <summary>Destroys every object (without OnDestroy) and sets time, queues, GUI, URLs and the
        /// quit flag back, so the next frame starts a new world. PlayerPrefs are read again from their file.</summary>
        public static void Reset()
        {
            foreach (GameObject go in sObjects.ToArray())
            {
                foreach (Component c in go.mComponents) c.mDestroyed = true;
                go.mDestroyed = true;
            }
            sObjects.Clear();
            sCoroutines.Clear();
            sScheduled.Clear();
            sPressed.Clear();
            OpenedURLs.Clear();
            GuiLabels.Clear();
            GuiButtons.Clear();
            Exceptions.Clear();
            QuitRequested = false;
            Time.sTime = Time.sDeltaTime = Time.sRealtime = 0f;
            Time.sFrameCount = 0;
            Time.timeScale = 1f;
            PlayerPrefs.Forget();
        }

        static bool IsEnabled(Component c) { return !(c is Behaviour b) || b.enabled; }

        static List<Component> ActiveComponents()
        {
            List<Component> list = new List<Component>();
            foreach (GameObject go in sObjects.ToArray())
                if (go.activeInHierarchy) list.AddRange(go.mComponents.Where(c => !c.mDestroyed));
            return list;
        }

        static void CheckTriggers()
        {
            List<Collider> colliders = ActiveComponents().OfType<Collider>().ToList();
            foreach (Collider trigger in colliders.Where(c => c.isTrigger))
                foreach (Collider other in colliders)
                {
                    if (other == trigger || other.gameObject == trigger.gameObject) continue;
                    bool inside = trigger.Contains(other.transform.position);
                    if (inside && trigger.mInside.Add(other))
                        foreach (Component c in trigger.gameObject.mComponents.ToArray()) Call(c, "OnTriggerEnter", other);
                    else if (!inside) trigger.mInside.Remove(other);
                }
        }

        internal static void AwakeTree(GameObject go)
        {
            foreach (Component c in go.mComponents.ToArray()) AwakeComponent(c);
            foreach (Transform child in go.transform.mChildren.ToArray())
                if (child.gameObject.activeInHierarchy) AwakeTree(child.gameObject);
        }

        internal static void AwakeComponent(Component c)
        {
            if (c.mAwoken || c.mDestroyed) return;
            c.mAwoken = true;
            Call(c, "Awake");
        }

        internal static void Report(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Exceptions.Add(e);
            Console.WriteLine("Exception: " + e);
        }

        /// <summary>Calls the script method of that name (any access level, declared on the component's
        /// class or a base), passing the argument only if the method takes one.</summary>
        internal static void Call(Component c, string method, object arg = null)
        {
            MethodInfo m = FindMethod(c.GetType(), method);
            if (m == null || c.mDestroyed) return;
            try { m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (Exception e) { Report(e); }
        }

        static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + "." + name;
            MethodInfo found;
            if (sMethods.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsAbstract);
            sMethods[key] = found;
            return found;
        }
    }
}
