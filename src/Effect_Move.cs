/*
 * Scrolls a set of transforms leftward at a speed rolled on each enable and wraps each one back
 * once it passes poolFromX, until Stop freezes it; the next enable rolls a new speed and resumes.
 */
using UnityEngine;

public class Effect_Move : MonoBehaviour {

    public Transform[] transforms;

    public float minSpeed = 1;
    public float maxSpeed = 10;
    private float speed;

    public float poolFromX;
    public float poolToX;

    private int length;

    private bool stoped = true;

    private void Awake()
    {
        length = transforms.Length;
    }

    private void OnEnable()
    {
        speed = Random.Range(minSpeed, maxSpeed);

        stoped = false;
    }

	private void Update ()
    {
        if (stoped)
        {
            return;
        }

        for (int i = 0; i < length; i++)
        {
            transforms[i].localPosition += Vector3.left * speed * Time.deltaTime;

            if (transforms[i].localPosition.x <= poolFromX)
            {
                // Wrapping also zeroes local y and z, since the whole position is replaced by
                // (poolToX, 0, 0).
                transforms[i].localPosition = Vector3.right * poolToX;
            }
        }
    }

    public void Stop()
    {
        stoped = true;
    }
}
