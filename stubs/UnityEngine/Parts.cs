// A stand-in for the Unity engine, not Unity itself: input, logging, assets, camera, animation, sound and UI.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        /// <summary>
        /// An axis never set gives 0 here, whereas Unity throws for an axis missing from its input
        /// settings.
        /// </summary>
        public static float GetAxisRaw(string axisName) => Host.axes.TryGetValue(axisName, out float value) ? value : 0;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
    }

    public static class Application
    {
        public static void Quit() => Host.quitRequested = true;
    }

    public class SerializeField : Attribute { }

    public class CreateAssetMenu : Attribute { }

    public class AudioClip : Object { }

    public class Sprite : Object { }

    public class Texture2D : Object { }

    public class Camera : Component
    {
        private static Camera found;
        /// <summary>
        /// Any active Camera qualifies here; Unity's Camera.main takes only an enabled camera
        /// tagged MainCamera.
        /// </summary>
        public static Camera main => found != null && found.gameObject.activeInHierarchy ? found : found = Object.FindObjectOfType<Camera>();
    }

    public class Animator : Component
    {
        public float speed = 1;
        /// <summary>The stand-in's own: the state that Play last started.</summary>
        public string playing { get; private set; }
        public void Play(string stateName) => playing = stateName;
    }

    public class AudioSource : Component
    {
        public float pitch = 1;
        /// <summary>The stand-in's own: how many sounds it has played.</summary>
        public int playCount { get; private set; }
        public void Play() => playCount++;
        public void PlayOneShot(AudioClip clip) => playCount++;
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class Image : Component
    {
        public Sprite sprite;
    }

    public class Button : Component
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            private readonly List<Action> listeners = new List<Action>();
            public void AddListener(Action call) => listeners.Add(call);
            public void RemoveAllListeners() => listeners.Clear();
            public void Invoke() => listeners.ForEach(call => call());
        }
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Component
    {
        public string text = "";
    }
}
