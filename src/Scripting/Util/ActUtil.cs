/*
 * One-call helpers over FairyGUI transitions, tweens and timers for scaling, fading, moving,
 * shaking and delaying UI objects, each forwarding an optional completion callback.
 */
using DG.Tweening;
using FairyGUI;
using UnityEngine;

public class ActUtil
{
    public static void PlayTransition(Transition trans, PlayCompleteCallback callback = null)
    {
        // The wrapping lambda lets a null callback be passed without the transition invoking a
        // null delegate.
        trans.Play(() =>
        {
            callback?.Invoke();
        });
    }

    public static void ScaleTo(object target, float from, float to, float duration, GTweenCallback callback = null)
    {
        // A single factor becomes a uniform scale, so from 0.5 to 1 tweens (0.5,0.5) to (1,1).
        ScaleTo(target, new Vector2(from, from), new Vector2(to, to), duration, callback);
    }

    public static void ScaleTo(object target, Vector2 from, Vector2 to, float duration, GTweenCallback callback = null)
    {
        // A null target returns before any tween is created, so the callback is never called and a
        // caller waiting on it gets no signal.
        if (target == null)
        {
            return;
        }

        GTween.To(from, to, duration).SetTarget(target, TweenPropType.Scale).OnComplete(() =>
        {
            callback?.Invoke();
        });
    }

    public static void FadeTo(object target, float from, float to, float duration, GTweenCallback callback = null)
    {
        if (target == null)
        {
            return;
        }

        GTween.To(from, to, duration).SetTarget(target, TweenPropType.Alpha).OnComplete(() =>
        {
            callback?.Invoke();
        });
    }

    public static void Delay(float delay, GTweenCallback callback = null)
    {
        // A repeat count of 1 makes the timer fire once, delay seconds from now, and then stop.
        Timers.inst.Add(delay, 1, (data) =>
        {
            callback?.Invoke();
        });
    }

    public static void MoveTo(object target, Vector2 from, Vector2 to, float duration, GTweenCallback callback = null)
    {
        if (target == null)
        {
            return;
        }

        GTween.To(from, to, duration).SetTarget(target, TweenPropType.Position).OnComplete(() =>
        {
            callback?.Invoke();
        });
    }

    public static void Shake(object target, Vector3 from, float amplitude, float duration)
    {
        if (target == null)
        {
            return;
        }

        // Shake takes no callback; it starts from the given position and shakes by amplitude for
        // duration seconds.
        GTween.Shake(from, amplitude, duration).SetTarget(target);
    }
}
