// Stand-in for Unity's sound, drawing, UI and events (UnityEngine, .Audio, .UI, .Events): they keep their state and draw nothing; a sound prints its name.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
        public AudioDataLoadState loadState { get; internal set; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        public bool loop;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Console.WriteLine($"sound: {clip?.name}");
        }

        public void Stop() => isPlaying = false;
    }

    /// <summary>Reads a .wav file; the clip's length comes from its header.</summary>
    public class WWW
    {
        readonly string _path;
        public WWW(string url) { _path = url.StartsWith("file://") ? url.Substring(7) : url; }

        public AudioClip GetAudioClip(bool threeD, bool stream)
        {
            var clip = new AudioClip { name = Path.GetFileNameWithoutExtension(_path), loadState = AudioDataLoadState.Failed };
            try
            {
                using var reader = new BinaryReader(File.OpenRead(_path));
                if (new string(reader.ReadChars(4)) != "RIFF") return clip;
                reader.ReadInt32();
                if (new string(reader.ReadChars(4)) != "WAVE") return clip;
                int bytesPerSecond = 0;
                while (reader.BaseStream.Position + 8 <= reader.BaseStream.Length)
                {
                    string id = new string(reader.ReadChars(4));
                    int size = reader.ReadInt32();
                    long start = reader.BaseStream.Position;
                    if (id == "fmt ") { reader.ReadInt32(); bytesPerSecond = reader.ReadInt32(); }
                    if (id == "data" && bytesPerSecond > 0)
                    {
                        clip.length = size / (float)bytesPerSecond;
                        clip.loadState = AudioDataLoadState.Loaded;
                        break;
                    }
                    reader.BaseStream.Position = start + size + (size & 1);
                }
            }
            catch (IOException) { }
            return clip;
        }
    }

    public class Sprite : Object { }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
    }

    /// <summary>Remembers its triggers; a trigger may play a clip whose events send messages to this object after their delays.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, (float delay, string message)[]> _clips = new Dictionary<string, (float, string)[]>();
        public string lastTrigger { get; private set; }

        /// <summary>Stand-in only: the clip that a trigger plays, as its animation events.</summary>
        public void AddClip(string trigger, params (float delay, string message)[] events) => _clips[trigger] = events;

        public void SetTrigger(string name)
        {
            lastTrigger = name;
            if (_clips.TryGetValue(name, out var events)) Engine.StartCoroutine(this, Play(events));
        }

        public void ResetTrigger(string name)
        {
            if (lastTrigger == name) lastTrigger = null;
        }

        System.Collections.IEnumerator Play((float delay, string message)[] events)
        {
            float elapsed = 0;
            foreach (var (delay, message) in events)
            {
                yield return new WaitForSeconds(delay - elapsed);
                elapsed = delay;
                SendMessage(message);
            }
        }
    }

    /// <summary>Draws no particles; it knows whether it is playing, and its collision messages reach the colliders around it.</summary>
    public class ParticleSystem : Component
    {
        /// <summary>Set by the scene: Unity's play-on-awake.</summary>
        public bool playOnAwake;
        /// <summary>Set by the scene: Unity's collision messages, each collider within reach (speed times lifetime) met once a play.</summary>
        public bool sendCollisionMessages;
        public float reach;
        internal bool collisionsPending;

        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; collisionsPending = sendCollisionMessages; }
        public void Stop() => isPlaying = false;
        public void Clear() { }
    }

    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5;
        public float aspect = 16 / 9f;

        public Vector3 ViewportToWorldPoint(Vector3 p) => new Vector3(
            transform.position.x + (p.x - 0.5f) * 2 * orthographicSize * aspect,
            transform.position.y + (p.y - 0.5f) * 2 * orthographicSize, p.z);
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object { }
    public class AudioMixerGroup : Object { }
}

namespace UnityEngine.UI
{
    public class Slider : Behaviour
    {
        float _min, _max = 1, _value;
        public float minValue { get => _min; set { _min = value; this.value = _value; } }
        public float maxValue { get => _max; set { _max = value; this.value = _value; } }
        public float value { get => _value; set => _value = Mathf.Clamp(value, _min, _max); }
    }

    public class Image : Behaviour
    {
        public Color color = Color.white;
    }

    public class Toggle : Behaviour
    {
        public bool isOn;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase { }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> _calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => _calls.Add(call);
        public void Invoke() { foreach (var call in _calls.ToArray()) call(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> _calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => _calls.Add(call);
        public void Invoke(T0 arg0) { foreach (var call in _calls.ToArray()) call(arg0); }
    }
}
