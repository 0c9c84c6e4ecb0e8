/*
 * Keeps this object at the offset it had from the target when SetPlayer was called, with x pinned
 * to 0, and only ever moves it forward along z. SetNewHead swaps the target but keeps the offset.
 * PositionReset restores the offset and the start position. Nothing moves until gameCanPlay is
 * set.
 */
using UnityEngine;

public class FollowMovement : MonoBehaviour
{
    private Transform   thisTrans;
    private Transform   target;
    public bool gameCanPlay { get; set; }
    private Vector3     startPosition;
    private Vector3     dif;
    private Vector3     usableDif;
    private Vector3     targetPos;

    private void Awake() 
    {
        gameCanPlay                 = false;
        thisTrans                   = transform;
        startPosition               = thisTrans.position;
    }

    private void LateUpdate() 
    {
        if (target == null || !gameCanPlay) return;

        // Example: with dif (0, 2, 10) and the target at (3, 2, 25), targetPos becomes (3, 0, 15),
        // then (0, 0, 15) once x is cleared.
        targetPos       = target.position - usableDif;
        targetPos.x     = 0;

        // if target is greater on Z, AND my Z is SMALLER, move
        if (targetPos.z >= thisTrans.position.z)
        {
            thisTrans.position = targetPos;
        }
    }

    public void SetPlayer (Transform tempPlayer)
    {
        target                      = tempPlayer;
        dif                         = target.position - transform.position;
        usableDif                   = dif;
    }

    public void SetNewHead (Transform tempPlayer)
    {
        target                      = tempPlayer;
    }

    public void PositionReset ()
    {
        usableDif                   = dif;
        thisTrans.position          = startPosition;
    }
}
