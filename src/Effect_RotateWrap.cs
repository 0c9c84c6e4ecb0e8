/*
 * While enabled, swings the transform toward a z angle of degrees in an endless yoyo tween; on
 * disable it restores the start rotation and kills the tween.
 */
using UnityEngine;
using DG.Tweening;

public class Effect_RotateWrap : MonoBehaviour {

    public Transform rotateTR;

    public float time = 1f;
    public float degrees = 360;
    public Ease ease;

    private Quaternion startRot;

    private void Awake()
    {
        startRot = rotateTR.localRotation;
    }

    private void OnEnable()
    {
        rotateTR.DOLocalRotate(Vector3.forward * degrees, time).SetEase(ease).SetLoops(-1, LoopType.Yoyo);
    }

    private void OnDisable()
    {
        rotateTR.localRotation = startRot;
        rotateTR.DOKill();
    }

}
