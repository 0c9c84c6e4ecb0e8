using UnityEngine;

/// <summary>
/// Spins this transform about its local z axis at a random speed, optionally with a random
/// direction and raised by the current score.
/// </summary>
public class Effect_Rotate : MonoBehaviour {

    public Transform rotateTR;
    public bool canInverseSpeed;

    [Header("SPEED")]
    public float maxSpeed = 40;
    public float minSpeed = 20;
    public float maxTotalSpeed = 120;

    [Header("SCORE SPEED")]
    public bool increaseSpeedPerScore;
    public float speedPerScore = 4;

    public float speed;
    private Quaternion startRot;

    private Obstacle obstacle;

    private void Awake()
    {
        obstacle = GetComponent<Obstacle>();

        // Always overwrites the inspector value with this object's own transform.
        rotateTR = GetComponent<Transform>();
        startRot = rotateTR.localRotation;
    }

    private void Start()
    {
        // Keeps the direction OnEnable picked on the first activation.
        float direction = speed < 0 ? -1 : 1;
        CalculateSpeed();
        speed *= direction;
    }

    private void OnEnable()
    {
        // Rerolled on each enable so reused obstacles pick up the current score; a direction flip
        // happens only here, and Start's recalculation keeps it.
        CalculateSpeed();

        if (canInverseSpeed)
        {
            speed *= Random.Range(0, 2) == 0 ? 1 : -1;
        }
    }

    private void OnDisable()
    {
        rotateTR.localRotation = startRot;
    }

    private void Update()
    {
        rotateTR.Rotate(Vector3.forward * speed * Time.deltaTime);
    }

    private void CalculateSpeed()
    {
        speed = Random.Range(minSpeed, maxSpeed);
        if (increaseSpeedPerScore)
        {
            // Score 10 with 4 per point adds 40 to the base speed; the total is capped at
            // maxTotalSpeed.
            speed += obstacle.uimanager.Score * speedPerScore;
            if (speed > maxTotalSpeed)
            {
                speed = maxTotalSpeed;
            }
        }
    }
}
