/*
 * Plays a one-second intro on the child named logo, scaling it to 1.2 and fading its Image to half
 * alpha, then hides this whole object once the tweens finish.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

public class Logo : MonoBehaviour
{
    void Start()
    {
        Transform logo = transform.Find("logo");
        float duration = 1.0f;
        logo.DOScale(Vector3.one * 1.2f, duration);
        logo.GetComponent<Image>().DOFade(.5f, duration);
        Invoke("Delay", duration);
    }

    void Delay()
    {
        transform.gameObject.SetActive(false);
    }

    void Update()
    {
        
    }
}
