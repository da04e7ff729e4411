// Stands in for MonoBehaviour (coroutines, Invoke by name) and the yield instructions.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Player.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Player.Method(GetType(), methodName, value == null ? 0 : 1) ?? Player.Method(GetType(), methodName, 1);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            return Player.StartCoroutine(this, Player.Invoke(this, m, m.GetParameters().Length == 1 ? new[] { value } : null) as IEnumerator, methodName);
        }
        public void StopCoroutine(string methodName) => Player.routines.ForEach(r => { if (r.owner == this && r.name == methodName) r.done = true; });
        public void Invoke(string methodName, float time) => Player.invokes.Add(new Player.Call { owner = this, name = methodName, due = Player.time + time, rate = -1 });
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Player.invokes.Add(new Player.Call { owner = this, name = methodName, due = Player.time + time, rate = Math.Max(repeatRate, 1e-3f) });
        public void CancelInvoke() => Player.invokes.RemoveAll(c => c.owner == this);
        public void CancelInvoke(string methodName) => Player.invokes.RemoveAll(c => c.owner == this && c.name == methodName);
        public static void print(object message) => Debug.Log(message);
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string name;
        internal bool done;
        internal object wait;
        internal int frame, tick;
        internal double due;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>
    /// Has no isDone or progress in this stub, unlike Unity's AsyncOperation.
    /// </summary>
    public class AsyncOperation : YieldInstruction { }
}
