using System.Collections;
using UnityEngine;

/// <summary>
/// Pulses the SpriteRenderer alpha from 0 up to 1 and back to 0, each half taking Duration/2
/// seconds, for as long as the fade continues.
/// </summary>
public class FadeInAndOut : MonoBehaviour
{
    bool _continueFade;

    public float Duration;

    private void Start()
    {
        _continueFade = false;
    }

    public void StopFade()
    {
        _continueFade = false;
    }

    public void StartFade() {
        // Guards against starting a second coroutine. OpponentZone calls StartFade on every
        // trigger-stay step; a cycle still finishing after StopFade gives way to the new one.
        if (!_continueFade)
        {
            _continueFade = true;
            StopAllCoroutines();
            StartCoroutine(Fade());
        }
    }

    public IEnumerator Fade()
    {
        // StopFade is seen only here, so a running cycle finishes back at alpha 0, unless
        // StartFade starts a new one first.
        while (_continueFade) {
            float time = 0f;
            // For example, Duration 2 gives 1 s of fading in and 1 s of fading out. With Duration
            // 0 both loops are skipped, and alpha snaps to 1 and then to 0.
            float halfDuration = Duration / 2f;
            while (time < halfDuration)
            {
                time += Time.deltaTime;
                Color color = GetComponent<SpriteRenderer>().color;
                GetComponent<SpriteRenderer>().color = new Vector4(color.r, color.g, color.b,
                    Mathf.InverseLerp(0, 1f, time/ halfDuration));
                yield return new WaitForEndOfFrame();
            }

            {
                // Pins alpha at exactly 1 for one frame before the fade-out begins.
                Color color = GetComponent<SpriteRenderer>().color;
                GetComponent<SpriteRenderer>().color = new Vector4(color.r, color.g, color.b, 1f);
                yield return new WaitForEndOfFrame();
            }

            time = 0f;
            while (time < halfDuration)
            {
                time += Time.deltaTime;
                Color color = GetComponent<SpriteRenderer>().color;
                GetComponent<SpriteRenderer>().color = new Vector4(color.r, color.g, color.b,
                    Mathf.InverseLerp(1f, 0, time/ halfDuration));
                yield return new WaitForEndOfFrame();
            }

            {
                Color color = GetComponent<SpriteRenderer>().color;
                GetComponent<SpriteRenderer>().color = new Vector4(color.r, color.g, color.b, 0f);
            }

            yield return new WaitForEndOfFrame();
        }
    }
}
