using UnityEngine;
using DG.Tweening;
public class GameController : MonoBehaviour
{
    [Header("COLOR CHANGE ANIMATION")]
    public Ease animationEase;
    public float animationTime;
    public float animationScale;

    [Header("DEBUG")]
    public bool runInBG;

    [HideInInspector]
    public bool gameCanPlay;

    [Header("MOVEMENT SPEED")]
    public float movementSpeedMax = 5;
    public float movementSpeedMin = 5;
    public float movementSpeedStep = 5;
    public float movementSpeedSmallStep = 1;

    [Header("ROTATE SPEED")]
    public float rotateSpeed = 100;
    public float smoothTime = 0.1f;
    public float maxSteer = 1f;

    [Header("RADIOUS")]
    public float radious = 0.5f;
    public float radiousParent = 2.5f;

    [Header("COLOR CHANGE TIME")]
    public float colorChangeTime = 0.5f;

    private void Awake()
    {
        #if UNITY_EDITOR
        if(runInBG)
            Application.runInBackground = true;
        #endif
    }
}
