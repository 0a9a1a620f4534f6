/*
 * Async<T> is a one-shot result slot: it can be set only once and read only after it is set. The
 * static Async helpers run coroutines on a caller-supplied MonoBehaviour. Defer runs an action on
 * the next frame, and Wait finishes once an Async<T> is done.
 */
using System;
using System.Collections;
using UnityEngine;

namespace ZenraTra
{
    public sealed class Async<T>
    {
        bool _done = false;
        T _value = default(T);
        
        public bool IsDone
        {
            get { return _done; }
        }

        public T Value
        {
            get
            {
                // Reading before the value is set throws, and setting it again throws, so each
                // instance carries exactly one result.
                if (!_done)
                {
                    throw new InvalidOperationException("Cannot get the value of an incomplete operation");
                }
                return _value;
            }
            set
            {
                if (_done)
                {
                    throw new InvalidOperationException("Cannot set the value of a complete operation");
                }
                _done = true;
                _value = value;
            }
        }

        public void SetValue(T value)
        {
            Value = value;
        }
    }

    public static class Async
    {
        public static Coroutine Defer(Action action, MonoBehaviour context)
        {
            return context.StartCoroutine(DeferAction(action));
        }

        static IEnumerator DeferAction(Action action)
        {
            // Yielding null pushes the action back by one frame, so it runs after the current
            // frame's code.
            yield return null;
            action();
        }

        public static Coroutine Wait<T>(Async<T> op, MonoBehaviour context)
        {
            return context.StartCoroutine(WaitFor(op));
        }

        static IEnumerator WaitFor<T>(Async<T> op)
        {
            // Polls once per frame. The coroutine does not end until SetValue or Value has been
            // set on op.
            while (!op.IsDone)
            {
                yield return null;
            }
        }
    }
}
