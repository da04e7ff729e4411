// Stands in for Unity's built-in components (camera, canvas, renderers, particles, colliders, audio, animation); nothing is drawn or heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Player.objects)
                    if (go.live && go.tag == "MainCamera") foreach (Component c in go.components) if (c is Camera cam && cam.enabled) return cam;
                return null;
            }
        }
        float Scale => Screen.height / (2 * orthographicSize);
        /// <summary>
        /// Maps as if the camera looked straight along z with no rotation, the orthographic size
        /// setting the scale, unlike Unity, which applies the camera's full projection and
        /// rotation; with size 5 the scale is 720 / 10 = 72, so a point 1 unit right of the camera
        /// lands at x = 72 + 640 = 712.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 d = position - transform.position;
            return new Vector3(d.x * Scale + Screen.width / 2f, d.y * Scale + Screen.height / 2f, d.z);
        }
        public Ray ScreenPointToRay(Vector3 position) =>
            new Ray(transform.position + new Vector3((position.x - Screen.width / 2f) / Scale, (position.y - Screen.height / 2f) / Scale, 0), transform.forward);
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
        public bool blocksRaycasts = true;
    }

    public class Renderer : Component
    {
        public Material[] materials = { new Material() };
        public string sortingLayerName = "Default";
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class SkinnedMeshRenderer : Renderer { }

    public class ParticleSystem : Component
    {
        public float startRotation;
        /// <summary>
        /// Play and Simulate do nothing here, unlike Unity, where they emit and advance particles.
        /// </summary>
        public void Play() { }
        public void Simulate(float t, bool withChildren, bool restart) { }
    }

    public class Light : Behaviour { }
    public class Collider : Component { }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool mute;
        [NonSerialized] bool playing;
        public bool isPlaying => playing;
        public void Play() => playing = true;
        public void Pause() => playing = false;
        public void Stop() => playing = false;
        /// <summary>
        /// isPlaying stays true after Play until Pause or Stop, unlike Unity, where it turns false
        /// once the clip ends; PlayOneShot makes no sound here.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
    }

    public class AnimationClip : Object
    {
        /// <summary>
        /// Every clip has zero length here, unlike Unity, which gives the clip's duration.
        /// </summary>
        public float length => 0;
    }

    // Read from an asset JSON: the behaviours told of every state entered, and the transitions between states.
    public class RuntimeAnimatorController : Object
    {
        internal StateMachineBehaviour[] behaviours = new StateMachineBehaviour[0];
        internal Transition[] transitions = new Transition[0];
        public AnimationClip[] animationClips => new AnimationClip[0];

        // From a state to another when the trigger is set, or with no trigger when the state's clip ends.
        [Serializable] internal class Transition { public string from, to, trigger; }

        internal string Next(string state, string trigger) => Array.Find(transitions, t => t.from == state && t.trigger == trigger)?.to;
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        internal float time;
        public bool IsName(string name) => state == name;
        public float length => 0;
        public float normalizedTime => time;
        public float speed => 1;
    }

    // Keeps parameters and the state last asked for; every clip is blank, so a state's clip ends on the next frame. With a
    // controller, its behaviours hear of each state entered and its transitions lead on from triggers and ended clips.
    public class Animator : Behaviour
    {
        [NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        [NonSerialized] internal readonly Dictionary<string, (GameObject target, string message)> ends = new Dictionary<string, (GameObject, string)>();
        [NonSerialized] string state = "";
        [NonSerialized] int entered;
        [NonSerialized] bool told = true;
        RuntimeAnimatorController controller = new RuntimeAnimatorController();

        public RuntimeAnimatorController runtimeAnimatorController { get => controller; set => controller = value; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo { state = state, time = Player.frame > entered ? 1 : 0 };
        public void Play(string stateName) => Enter(stateName);
        public void Play(string stateName, int layer, float normalizedTime) => Enter(stateName);
        public void CrossFade(string stateName, float transitionDuration) => Enter(stateName);
        public void SetTrigger(string name)
        {
            parameters[name] = true;
            if (controller.transitions.Length == 0) Enter(name);
            else if (controller.Next(state, name) is string to) Enter(to);
        }
        public void SetBool(string name, bool value) { parameters[name] = value; if (value) Enter(name); }

        void Enter(string name)
        {
            state = name;
            entered = Player.frame;
            told = controller.behaviours.Length == 0;
            if ((ends.ContainsKey(name) || !told || controller.Next(name, null) != null) && !Player.ticking.Contains(this)) Player.ticking.Add(this);
        }

        internal void Tick()
        {
            if (destroyed) { Player.ticking.Remove(this); return; }
            if (!gameObject.live || !enabled) return;
            if (Player.frame > entered && controller.Next(state, null) is string next) Enter(next);
            if (!told)
            {
                told = true;
                foreach (StateMachineBehaviour b in controller.behaviours)
                    try { b.OnStateEnter(this, GetCurrentAnimatorStateInfo(0), 0); } catch (Exception ex) { Player.Report(ex); }
            }
            if (Player.frame <= entered) return;
            Player.ticking.Remove(this);
            if (ends.TryGetValue(state, out (GameObject target, string message) e) && e.target != null) e.target.SendMessage(e.message);
        }
    }

    public class Animation : Behaviour
    {
        public bool Play() => true;
        public void Stop() { }
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        [NonSerialized] readonly Dictionary<string, float> values = new Dictionary<string, float>();
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }
}
