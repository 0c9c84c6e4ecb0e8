/*
 * Trigger on a child of an Obstacle: when the Player enters, it asks the Level_Manager to activate
 * a level chunk, then turns the activation collider off through the parent Obstacle.
 */
using UnityEngine;

public class ChunkActivation : MonoBehaviour
{
    private Level_Manager   level_Manager;
    private Obstacle        obstacle;

    private void Awake() 
    {
        obstacle                    = transform.parent.GetComponent<Obstacle>();
        level_Manager               = GameObject.FindWithTag("Level_Manager").GetComponent<Level_Manager>();
    }

    private void OnTriggerEnter (Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            level_Manager.LevelChunkActivation();
            obstacle.SetActivationCollider(false);
        }
    }
}
