using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Places the pooled chunks one distance apart ahead of the ball and queues the ones it must pass
/// by colour, so each pass hands the ball the colour of the next queued chunk.
/// </summary>
public class Level_Manager : MonoBehaviour
{
    // VARIABLES
    // --------------------------------------------------------------------
    [Header("Chunks")]
    public Obstacle[]           chunks;
    public float                distance;
    public int                  chunksAhead;

    private GameController      gameController;
    private Ui_Manager          ui_Manager;
    private Queue<Obstacle>     activeChunks = new Queue<Obstacle>();
    private int                 nextChunk;
    private float               lastZ;

    // FUNCTIONS
    // --------------------------------------------------------------------
    private void Awake() 
    {
        gameController          = GameObject.FindWithTag("GameController").GetComponent<GameController>();
        ui_Manager              = GameObject.FindWithTag("Ui_Manager").GetComponent<Ui_Manager>();
        lastZ                   = transform.position.z;
    }

    private void Update ()
    {
        if (!gameController.gameCanPlay) return;

        for (int i = 0; i < chunks.Length; i++)
        {
            if (chunks[i].gameObject.activeSelf) return;
        }

        // The chunks come only once a run is on, so they are coloured against the ball that runs.
        for (int i = 0; i < chunksAhead; i++)
        {
            LevelChunkActivation();
        }
        activeChunks.Peek().SetObstacleColors(true);
    }

    public void LevelChunkActivation ()
    {
        Obstacle _chunk         = chunks[nextChunk];
        Transform _chunkTR      = _chunk.transform;
        nextChunk               = (nextChunk + 1) % chunks.Length;
        lastZ                   += distance;
        _chunkTR.position       = new Vector3(_chunkTR.position.x, _chunkTR.position.y, lastZ);

        // Coins and pickups taken or hidden on the last pass come back.
        for (int i = 0; i < _chunkTR.childCount; i++)
        {
            _chunkTR.GetChild(i).gameObject.SetActive(true);
        }
        _chunk.gameObject.SetActive(true);
        _chunk.PlayEffects();

        // A chunk without the ball's colour is passed through its gap, not by colour.
        if (!_chunk.dontIncludePlayerColor) activeChunks.Enqueue(_chunk);

        // The ball has taken a new colour since a gap ahead of it came, so that gap is coloured again.
        float _ballZ            = ui_Manager.playerMovement.transform.position.z;
        for (int i = 0; i < chunks.Length; i++)
        {
            if (chunks[i].dontIncludePlayerColor && chunks[i].gameObject.activeSelf && chunks[i].transform.position.z > _ballZ) chunks[i].SetObstacleColors(false);
        }
    }

    public CustomColor DequeuActiveChunk ()
    {
        activeChunks.Dequeue();
        return activeChunks.Peek().GetPlayerColor();
    }

    public void LevelReset ()
    {
        ResetChunks(0);
    }

    public void LevelResetRevive ()
    {
        // The chunk the run ended at comes first again.
        ResetChunks(System.Array.IndexOf(chunks, activeChunks.Peek()));
    }

    private void ResetChunks (int firstChunk)
    {
        for (int i = 0; i < chunks.Length; i++)
        {
            chunks[i].transform.DOKill();
            chunks[i].gameObject.SetActive(false);
        }
        activeChunks.Clear();
        nextChunk               = firstChunk;
        lastZ                   = transform.position.z;
    }
}
