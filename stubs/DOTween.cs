// Stand-in for DOTween (DG.Tweening): a local rotation tween that the engine's frames step through.
using System.Collections;
using UnityEngine;

namespace DG.Tweening;

public delegate void TweenCallback();

public class Tweener
{
    public TweenCallback onComplete;
}

public static class ShortcutExtensions
{
    private static readonly MonoBehaviour _runner = new GameObject("DOTween").AddComponent<MonoBehaviour>();

    public static Tweener DOLocalRotate(this Transform p_target, Vector3 p_endValue, float p_duration)
    {
        var tweener = new Tweener();
        _runner.StartCoroutine(Rotate(p_target, p_target.localRotation.eulerAngles, p_endValue, p_duration, tweener));
        return tweener;
    }

    private static IEnumerator Rotate(Transform p_target, Vector3 p_from, Vector3 p_to, float p_duration, Tweener p_tweener)
    {
        for (float elapsed = 0; elapsed < p_duration; elapsed += Time.deltaTime)
        {
            // This stub interpolates Euler angles linearly, while DOTween's default ease is
            // OutQuad.
            p_target.localRotation = Quaternion.Euler(p_from + (p_to - p_from) * (elapsed / p_duration));
            yield return null;
        }
        p_target.localRotation = Quaternion.Euler(p_to);
        p_tweener.onComplete?.Invoke();
    }
}
