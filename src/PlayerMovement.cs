/*
 * Drives the player ball. While GameController.gameCanPlay is true, it moves the ball forward,
 * steers it by rolling about its forward axis and spins the mesh so it looks like it rolls. An
 * obstacle is passed only when its name matches the current color string, is "Win", or unbeatable
 * is set. A pass takes the next color from Level_Manager, scores, speeds up a small step and
 * closes the obstacle; a miss ends the run through Die. Tuning is copied once from GameController
 * in Awake, Begin starts a run, and ResetEverything returns to the start state.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class PlayerMovement : MonoBehaviour
{
    // VARIABLES
    // --------------------------------------------------------------------
    [Header ("REFERENCES")]
    public GameObject           mesh;
    public GameObject           shadow;
    public Transform            fixedMesh;
    public Material             playerMat;
    public Material             torusMat;
    public ParticleSystem[]     DeathParticles;
    public ParticleSystem       trailParticle;

    private float               movementSpeedMax;
    private float               movementSpeedMin;
    private float               movementSpeedStep;
    private float               movementSpeedSmallStep;
    /// <summary>
    /// The initial 5 is replaced by movementSpeedMin in Start and ResetEverything; afterwards it
    /// only grows, up to movementSpeedMax.
    /// </summary>
    private float               movementSpeed = 5;
    private float               rotateSpeed;
    private float               smoothTime;
    private float               maxSteer;
    private float               radious;
    private float               radiousParent;
    private float               colorChangeTime;
    private Ease                animationEase;
    private float               animationTime;
    private float               animationScale;
    /// <summary>
    /// True while a SteerEnd rotation tween runs, so Steer knows to kill it before applying direct
    /// input.
    /// </summary>
    private bool                hasTween;
    private Transform           thisTR;
    private Transform           mesh_tr;
    private Vector3             startPos;
    private Vector3             startMeshScale;
    private Quaternion          startMeshRotation;
    private Ui_Manager          ui_Manager;
    private Level_Manager       level_Manager;
    private GameController      gameController;
    private ColorManager        colorManager;
    private Particles_Manager   particles_Manager;
    private FollowMovement      followMovement;
    private ParticleSystem.ColorOverLifetimeModule[]     DeathParticlesCM;
    private ParticleSystem.ColorOverLifetimeModule       trailParticleCM;

    [Header ("DEBUG")]
    public CustomColor          myColor;
    public bool                 unbeatable;


    // FUNCTIONS
    // --------------------------------------------------------------------
    private void Awake() 
    {
        // Forced off in Awake, so an inspector value doesn't carry into a run.
        unbeatable              = false;
        ui_Manager              = GameObject.FindWithTag("Ui_Manager").GetComponent<Ui_Manager>();
        level_Manager           = GameObject.FindWithTag("Level_Manager").GetComponent<Level_Manager>();
        gameController          = GameObject.FindWithTag("GameController").GetComponent<GameController>();
        colorManager            = GameObject.FindWithTag("ColorManager").GetComponent<ColorManager>();
        particles_Manager       = GameObject.FindWithTag("Particles_Manager").GetComponent<Particles_Manager>();
        followMovement          = GameObject.FindWithTag("FollowMovement").GetComponent<FollowMovement>();
        thisTR                  = GetComponent<Transform>();
        mesh_tr                 = mesh.GetComponent<Transform>();
        startMeshRotation       = mesh_tr.rotation;
        // Has to run before any color change, since the particle color setters write through these
        // cached modules.
        InitializeParticlesCM();
        // Copies values once; later changes on GameController aren't seen here.
        SetupVariables();
    }
    
    void Start ()
    {
        // Start runs after every Awake, so movementSpeedMin is already copied by SetupVariables.
        movementSpeed           = movementSpeedMin;
        startPos                = thisTR.position;
        startMeshScale          = mesh_tr.localScale;
        ChangeRandomColor();
    }

    private void Update ()
    {
        // No move during UI
        if (!gameController.gameCanPlay) return;

        // Move forward
        thisTR.Translate(Vector3.forward * Time.deltaTime * movementSpeed);

        // Rotate mesh as it is SPINNING
        mesh_tr.Rotate(fixedMesh.right, Mathf.Sin(movementSpeed * Time.deltaTime * radious * Mathf.PI) * Mathf.Rad2Deg);
    }

    private void OnTriggerEnter (Collider other)
    {
        // No trigger during UI
        if (!gameController.gameCanPlay) return;

        //----------------------------------------------------
        // This is obstacle :D
        if (other.CompareTag("Obstacle"))
        {
            bool canContinue = Trigger_Obstacle(other.name);
            if (canContinue)
            {
                // The next color comes from Level_Manager's chunk queue, not from the obstacle
                // just passed.
                myColor = level_Manager.DequeuActiveChunk();
                ChangeColor(myColor.colorValue);
                ui_Manager.IncreaseScore();
                ui_Manager.audio_Manager.Obstacle();
                // false selects movementSpeedSmallStep.
                IncreaseMovementSpeed(false);
                
                // A Win obstacle still recolors, scores and speeds up, but isn't closed and
                // activates no further chunk.
                if (!other.name.Equals("Win")) 
                {
                    level_Manager.LevelChunkActivation();
                    Obstacle _obstacle = other.GetComponentInParent<Obstacle>();
                    _obstacle.SetObstaclesCollider(false);
                    _obstacle.SetActivationCollider(false);
                    _obstacle.SetDeActivationCollider(false);
                    _obstacle.CloseObstacle();
                }
            }
            else
            {
                Die();
            }
        }
        
        //----------------------------------------------------
        // This is consumable :>
        else if (other.CompareTag("Consumable"))
        {
            ui_Manager.IncreaseConsumables();
            ui_Manager.audio_Manager.Consumable();
            // Needs at least two children; the particle is played at the second one.
            particles_Manager.PlayConsumableParticle(other.transform.GetChild(1));
            other.gameObject.SetActive(false);
        }
    }

    // Setup variables needed
    private void SetupVariables()
    {
        movementSpeedMax            = gameController.movementSpeedMax;
        movementSpeedMin            = gameController.movementSpeedMin;
        movementSpeedStep           = gameController.movementSpeedStep;
        movementSpeedSmallStep      = gameController.movementSpeedSmallStep;
        rotateSpeed                 = gameController.rotateSpeed;
        smoothTime                  = gameController.smoothTime;
        maxSteer                    = gameController.maxSteer;
        radious                     = gameController.radious;
        radiousParent               = gameController.radiousParent;
        colorChangeTime             = gameController.colorChangeTime;
        animationEase               = gameController.animationEase;
        animationTime               = gameController.animationTime;
        animationScale              = gameController.animationScale;
    }

    public void Steer (float steer)
    {
        if (!gameController.gameCanPlay) return;

        // Example: steer 1, rotateSpeed 200 and dt 0.02 give 4 degrees, then clamped to ±maxSteer.
        steer = steer * rotateSpeed * Time.deltaTime;
        steer = Mathf.Clamp(steer, -maxSteer, maxSteer);

        // Direct input takes over from a SteerEnd glide still running, so the two turns don't add
        // up.
        if (hasTween)
        {
            thisTR.DOKill();
            hasTween = false;
        }

        thisTR.Rotate(Vector3.forward * steer);
        // Rolls the mesh against the steer direction by a sine of the turn angle, giving a
        // sideways spin to match.
        mesh_tr.Rotate(-fixedMesh.forward, Mathf.Sin(steer * Mathf.Deg2Rad * radiousParent * radious * Mathf.PI) * Mathf.Rad2Deg);
    }

    public void SteerEnd (float steer)
    {
        if (!gameController.gameCanPlay) return;

        steer = steer * rotateSpeed * Time.deltaTime;
        steer = Mathf.Clamp(steer, -maxSteer, maxSteer);

        // SteerEnd doesn't rotate at once; it tweens one more turn of the same clamped size over
        // smoothTime, giving a short glide after input stops.
        hasTween = true;
        thisTR.DORotateQuaternion(thisTR.rotation * Quaternion.Euler(Vector3.forward * steer), smoothTime).OnComplete(() =>
        {
            hasTween = false;
        });
    }

    public bool Trigger_Obstacle (string name)
    {
        // string.Equals is an ordinal, case-sensitive compare; "Win" passes regardless of color or
        // unbeatable.
        bool hasItWorked = false;
        if (name.Equals("Win"))
        {
            hasItWorked = true;
        }
        else if (myColor.colorString.Equals(name) || unbeatable)
        {
            hasItWorked = true;
        }
        return hasItWorked;
    }


    //----------------------------------------------------
    // Color Manager
    //----------------------------------------------------
    private void ChangeColor (Color toColor)
    {
        // Scales up to animationScale times the start size over half of animationTime, then back
        // over the other half, so the pulse lasts animationTime in total.
        mesh_tr.DOScale(startMeshScale * animationScale, animationTime / 2).SetEase(animationEase).OnComplete(() =>
        {
            mesh_tr.DOScale(startMeshScale, animationTime / 2).SetEase(animationEase);
        });

        playerMat.DOColor(toColor, colorChangeTime);
        // The trail uses myColor, which the caller sets before this, not toColor.
        SetTrailParticlesCM(new ParticleSystem.MinMaxGradient(myColor.colorValue_Gradient, myColor.colorValue));
    }
    private void ChangeColorInstantly (Color toColor)
    {
        // _Color is the property Material.DOColor animates, so instant and tweened changes write
        // the same value.
        playerMat.SetColor("_Color", toColor);
        SetTrailParticlesCM(new ParticleSystem.MinMaxGradient(myColor.colorValue_Gradient, myColor.colorValue));
    }
    public void ChangeRandomColor ()
    {
        // Random pick, unlike ColorChanger's sequence; used at start and after every reset.
        myColor = colorManager.GetRandomCustomColor();
        ChangeColorInstantly(myColor.colorValue);
    }

    //----------------------------------------------------
    // Particle Manager
    //----------------------------------------------------
    private void InitializeParticlesCM ()
    {
        int _length                 = DeathParticles.Length;
        // DeathParticles is read without a null check, while trailParticle may be left unassigned
        // and every trail helper checks it.
        DeathParticlesCM            = new ParticleSystem.ColorOverLifetimeModule[_length];
        for (int i = 0; i < _length; i++)
        {
            DeathParticlesCM[i] = DeathParticles[i].colorOverLifetime;
        }
        if (trailParticle != null) trailParticleCM = trailParticle.colorOverLifetime;
    }

    private void SetDeathParticlesCM (ParticleSystem.MinMaxGradient tempColor)
    {
        int _length = DeathParticlesCM.Length;
        for (int i = 0; i < _length; i++)
        {
            // Writes through a module struct go straight to its particle system, so setting the
            // cached copy is enough.
            DeathParticlesCM[i].color = tempColor;
        }
    }

    private void SetTrailParticlesCM (ParticleSystem.MinMaxGradient tempColor)
    {
        if (trailParticle != null) trailParticleCM.color = tempColor;
    }

    private void PlayDeathParticle ()
    {
        // Only the first death particle is played; the rest are only recolored.
        if (DeathParticles.Length > 0) DeathParticles[0].Play();
    }

    private void SetTrailParticle (bool playParticle)
    {
        if (trailParticle != null)
        {
            if (playParticle) trailParticle.Play();
            else trailParticle.Stop();
        }
    }

    /// <summary>
    /// Ends the run: clearing the play flag also stops Update, Steer, SteerEnd and triggers here,
    /// and the follower stops before the UI, audio and save calls.
    /// </summary>
    private void Die ()
    {
        // Player can't play anymore
        SetCanPlay(false);

        // Stop follow
        followMovement.gameCanPlay = false;

        // Available Reward Video
        ui_Manager.IsRewardedVideo_Available();

        // Loose Audio
        ui_Manager.audio_Manager.Lose();

        // Save game
        ui_Manager.SaveGameOver();
        
        // Update Game Over UI
        ui_Manager.CloseGameGuiGameOver();

        // Hide Player
        thisTR.DOKill();
        // The object stays active where it died; only mesh and shadow hide while the death
        // particles, in the current color, play there.
        mesh.SetActive(false);
        shadow.SetActive(false);
        SetDeathParticlesCM(new ParticleSystem.MinMaxGradient(myColor.colorValue_Gradient, myColor.colorValue));
        PlayDeathParticle();
        SetTrailParticle(false);
    }

    /// <summary>
    /// Adds a step only while below the max and clamps the overshoot. Example: min 5, max 6, small
    /// step 0.3 go 5 → 5.3 → 5.6 → 5.9 → 6, then stay at 6.
    /// </summary>
    public void IncreaseMovementSpeed (bool bigStep)
    {
        float _step;
        if (bigStep) _step = movementSpeedStep;
        else         _step = movementSpeedSmallStep;

        if (movementSpeed < movementSpeedMax)
        {
            movementSpeed += _step;

            if (movementSpeed > movementSpeedMax) movementSpeed = movementSpeedMax;
        }
    }

    public void Begin ()
    {
        // The follower's offset is measured from the player's position at this call.
        followMovement.SetPlayer(thisTR);
        ui_Manager.inputManager.SetPlayer(this);
        SetCanPlay(true);
        SetTrailParticle(true);
    }

    public void SetCanPlay (bool canPlay)
    {
        // The flag lives on GameController and is read by Update, Steer, SteerEnd and
        // OnTriggerEnter here.
        gameController.gameCanPlay = canPlay;
    }

    public void ResetEverything ()
    {
        gameController.gameCanPlay = false;
        // Killed before restoring rotation, otherwise a running SteerEnd tween would keep turning
        // the reset transform.
        thisTR.DOKill();
        thisTR.position      = startPos;
        thisTR.rotation      = Quaternion.identity;
        mesh_tr.rotation     = startMeshRotation;
        followMovement.PositionReset();
        mesh.SetActive(true);
        shadow.SetActive(true);
        // New random color and minimum speed for the next run; the trail stays off until Begin.
        ChangeRandomColor();
        movementSpeed        = movementSpeedMin;
        SetTrailParticle(false);
    }
}
