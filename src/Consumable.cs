/*
 * Spinning collectible: it turns about its own up axis at 90 degrees per second and hides itself
 * on meeting a DeActivator trigger; PlayerMovement handles collection.
 */
using UnityEngine;

public class Consumable : MonoBehaviour
{
    private GameObject      thisGO;
    private Transform       thisTR;
    private float           speed = 90;

    private void Awake()
    {
        thisGO                      = gameObject;
        thisTR                      = transform;
    }

    private void Update() 
    {
        thisTR.Rotate(thisTR.up * speed * Time.deltaTime);
    }

    private void OnTriggerEnter (Collider other)
    {
        if (other.gameObject.tag == "DeActivator")
        {
            thisGO.SetActive(false);
        }
    }
}
