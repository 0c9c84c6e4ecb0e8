/*
 * Display-only version of the player ball's motion. The object moves forward at movementSpeed and
 * jumps back to its start once z reaches 50, while the mesh swings left and right on an endless
 * yoyo tween. Each frame the mesh spins with the same forward formula as the player and rolls by
 * how far it moved on x. The shadow and particle then follow the mesh.
 */
using UnityEngine;
using DG.Tweening;

public class ShopMovement : MonoBehaviour
{
    public GameObject           mesh;
    public Transform            fixedMesh;
    public Transform            shadow;
    public Transform            thisParticle;
    public float                movementSpeed;
    public float                radious;
    public float                targetX;
    public float                targetTime;
    public Ease                 ease;
    private Transform           thisTR;
    private Transform           mesh_tr;
    private float               lastX;
    private Vector3             startPos;

    private void Awake() 
    {
        thisTR                  = GetComponent<Transform>();
        mesh_tr                 = mesh.GetComponent<Transform>();
        startPos                = thisTR.position;
        // The mesh starts shifted by targetX to the negative side, and the yoyo then moves its
        // local x to targetX and back, with no end.
        mesh_tr.position        = new Vector3(mesh_tr.position.x - targetX, mesh_tr.position.y, mesh_tr.position.z);
        lastX                   = mesh_tr.position.x;
        mesh_tr.DOLocalMoveX(targetX, targetTime, false).SetLoops(-1, LoopType.Yoyo).SetEase(ease);
    }

    private void Update() 
    {
        thisTR.Translate(Vector3.forward * Time.deltaTime * movementSpeed);

        // Rotate mesh as it is SPINNING
        float _deltaX = mesh_tr.position.x - lastX;
        mesh_tr.Rotate(fixedMesh.right, Mathf.Sin(movementSpeed * Time.deltaTime * radious * Mathf.PI) * Mathf.Rad2Deg);
        mesh_tr.Rotate(-fixedMesh.forward, Mathf.Sin(_deltaX * radious * Mathf.PI) * Mathf.Rad2Deg);
        lastX = mesh_tr.position.x;

        if (thisTR.position.z >= 50)
        {
            thisTR.position = startPos;
        }
        // The shadow is placed 0.6 units straight under the mesh each frame rather than parented
        // to it.
        shadow.position      = mesh_tr.position - new Vector3(0, 0.6f, 0);
        thisParticle.position = mesh_tr.position;
    }
}
