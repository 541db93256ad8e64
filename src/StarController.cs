/*
 * Animates a collectable star with an endless bobbing spin and plays a particle burst when it is
 * first collected. IsCollected swaps the star's material.
 */
using UnityEngine;
using DG.Tweening;

public class StarController : MonoBehaviour {

    public Transform Holder;

    public MeshRenderer Star;

    public ParticleSystem Particles;

    public Material Normal;
    public Material Collected;

    bool isCollected;

    public bool IsCollected
    {
        get { return isCollected; }
        set
        {
            Star.material = value ? Collected : Normal;
            isCollected = value;
        }
    }

    Sequence tween;

    float offset;

    void Awake () {
        Star.gameObject.SetActive(true);
        Particles.gameObject.SetActive(false);
        // A random start angle keeps stars out of step with each other. The sequence rises 0.5
        // units while turning over 2 seconds, then plays back, forever.
        offset = Random.Range(0f, 360f);
        Holder.localEulerAngles = new Vector3(0, offset, 0);
        tween = DOTween.Sequence();
        tween.Append(Holder.DOLocalMoveY(0.5f, 2));
        tween.Join(Holder.DOLocalRotate(new Vector3(0, 360f + offset), 2, RotateMode.LocalAxisAdd));
        tween.SetLoops(-1, LoopType.Yoyo).Play();
    }

    public bool Collect ()
    {
        // The mesh hides on every touch, but an already collected star returns false and is not
        // destroyed.
        Star.gameObject.SetActive(false);
        if (IsCollected)
            return false;
        if (tween != null)
            tween.Kill();
        Star.gameObject.SetActive(false);
        Particles.gameObject.SetActive(true);
        Particles.Clear();
        Particles.Play();
        Destroy(gameObject, 0.5f);
        return true;
    }
}
