/*
 * Rocks each lock group back and forth with chained DOTween rotations: Play starts one tween per
 * group, and each tween's completion starts the next one in the opposite direction unless onlyOnce
 * is set. Duration and repeat delay are rolled once per Play and shared by all groups. Disabling
 * kills the tweens and restores the start rotations captured in Start.
 */
using UnityEngine;
using DG.Tweening;

public class Effect_RotateLock : MonoBehaviour {

    [Header("TWEEN")]
    public Ease tweenEase = Ease.InOutExpo;
    public float minTime = 0.75f;
    public float maxTime = 1.5f;
    private float tweenTime;
    public float firstDelay = 0.5f;
    public float minRepeatDelay = 1;
    public float maxRepeatDelay = 3;
    private float delayTime;
    private bool firstTime;

    [Header("LOCK GROUPS")]
    public LockGroup[] lockGroups;

    public bool onlyOnce;

    private void Start()
    {
        for (int i = 0; i < lockGroups.Length; i++)
        {
            lockGroups[i].startRotation = lockGroups[i].transform.localRotation;
        }
    }

    private void OnDisable()
    {
        ResetEverything();
    }

    public void Play()
    {
        // Only the tweens started inside this loop see firstTime as true and take firstDelay;
        // completion callbacks run later, after it is reset, and use delayTime.
        firstTime = true;

        tweenTime = Random.Range(minTime, maxTime);
        delayTime = Random.Range(minRepeatDelay, maxRepeatDelay);

        for (int i = 0; i < lockGroups.Length; i++)
        {
            NextTween(lockGroups[i]);
        }

        firstTime = false;
    }

    public void ResetEverything()
    {
        for(int i = 0; i < lockGroups.Length;i++)
        {
            lockGroups[i].transform.DOKill();
            // Each group is also placed at a local z equal to its index.
            lockGroups[i].transform.localPosition = Vector3.forward * i;
            lockGroups[i].transform.localRotation = lockGroups[i].startRotation;
        }
    }

    private void NextTween(LockGroup lockGroup)
    {
        // The sign flips before each tween, so a group set to 90 first turns -90, then +90, and so
        // on relative to its current rotation.
        lockGroup.degrees *= -1;

        lockGroup.transform.DOKill();

        lockGroup.transform.DOLocalRotateQuaternion(lockGroup.transform.localRotation * Quaternion.Euler( Vector3.forward * lockGroup.degrees), tweenTime).SetDelay( firstTime? firstDelay : delayTime).SetEase(tweenEase).OnComplete(delegate
        {
            if (!onlyOnce)
            {
                NextTween(lockGroup);
            }
        });
    }

    [System.Serializable]
    public class LockGroup
    {
        public Transform transform;
        public float degrees;

        [HideInInspector]
        public Quaternion startRotation;
    }
}
