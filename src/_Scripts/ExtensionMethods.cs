/*
 * Coroutine helpers that run an action after a delay or once a condition holds, plus Vector3
 * helpers that return a copy with one axis changed. The coroutines run on the given behaviour, so
 * they are tied to that behaviour's lifetime.
 */
using UnityEngine;
using System;
using System.Collections;

public static class ExtensionMethods {

    public static Coroutine ExecuteLater(this MonoBehaviour behaviour, Action action, float delay) {
        return behaviour.StartCoroutine(_ExecuteLater(action, delay));
    }

    private static IEnumerator _ExecuteLater(Action action, float delay) {
        yield return new WaitForSeconds(delay);
        action();
    }

    // runs the action once the condition holds, checked each frame
    public static Coroutine ExecuteWhen(this MonoBehaviour behaviour, Action action, Func<bool> condition) {
        return behaviour.StartCoroutine(_ExecuteWhen(action, condition));
    }

    private static IEnumerator _ExecuteWhen(Action action, Func<bool> condition) {
        // The condition is checked at once, so an action whose condition already holds runs in the
        // same frame.
        while (!condition()) {
            yield return null;
        }
        action();
    }

    /// <summary>
    /// Vector3 is a struct, so v is a copy and the caller's vector stays unchanged until the result
    /// is assigned back, as inventory.MoveIn does.
    /// </summary>
    public static Vector3 SetX(this Vector3 v, float x) {
        v.x = x;
        return v;
    }

    public static Vector3 SetY(this Vector3 v, float y) {
        v.y = y;
        return v;
    }
}
