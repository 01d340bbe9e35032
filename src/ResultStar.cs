/*
 * When a star is enabled it waits 0.04 seconds, plays its sound only if sound is on, then grows
 * from zero to full scale with an elastic ease over 1.5 seconds while its particle effect plays.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class ResultStar : MonoBehaviour
{
    public ParticleSystem effect;
    public AudioSource audioSource;
    
    void OnEnable()
    {
        StartCoroutine(AfterDo());
    }

    IEnumerator AfterDo()
    {
        yield return new WaitForSeconds(0.04f);
        if (SingletonTemplate<AudioManager>.Instance.IsSoundOn())
        {
            audioSource.Play();
        }
            
        transform.localScale = Vector3.zero;
        transform.DOScale(Vector3.one, 1.5f).SetEase(Ease.OutElastic);
        effect.gameObject.SetActive(true);
        effect.Play();
    }
}
