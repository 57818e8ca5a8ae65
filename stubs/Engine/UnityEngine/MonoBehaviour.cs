// Stand-in for the engine's MonoBehaviour: Invoke, InvokeRepeating and coroutines are scheduled on
// EngineHost's player loop; message methods (Awake, Start, Update, ...) are found by name.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public void Invoke(string methodName, float time)
        {
            EngineHost.AddInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            EngineHost.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke(string methodName) { EngineHost.CancelInvoke(this, methodName); }
        public bool IsInvoking(string methodName) { return EngineHost.IsInvoking(this, methodName); }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return EngineHost.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            object routine = EngineHost.Call(this, methodName, value, true);
            IEnumerator e = routine as IEnumerator;
            if (e == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started on " + GetType().Name);
                return null;
            }
            return EngineHost.StartCoroutine(this, e, methodName);
        }

        /// <summary>
        /// Only the by-name overload exists here. Unity's StopCoroutine also takes the IEnumerator
        /// or the Coroutine, and StopAllCoroutines is absent.
        /// </summary>
        public void StopCoroutine(string methodName) { EngineHost.StopCoroutines(this, methodName); }

        public static void print(object message) { Debug.Log(message); }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal IEnumerator routine;
        internal object wait;
        internal double waitUntil;
        internal int steppedFrame;
        internal bool done;
    }
}
