/*
 * Trigger on a child of an Obstacle: when the Player enters, it turns off the obstacle's collider
 * sets and closes it through the parent Obstacle.
 */
using UnityEngine;

public class ChunkDeActivation : MonoBehaviour
{
    private Obstacle        obstacle;

    private void Awake() 
    {
        obstacle                    = transform.parent.GetComponent<Obstacle>();
    }

    private void OnTriggerEnter (Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            obstacle.SetObstaclesCollider(false);
            obstacle.SetDeActivationCollider(false);
            obstacle.CloseObstacle();
        }
    }
}
