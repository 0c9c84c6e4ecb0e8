/*
 * Drives one pooled obstacle: each enable turns its colliders back on, resets its scale and
 * animated parts, and recolors its renderers from ColorManager relative to the player's current
 * color. It stores the color the player is meant to take, which GetPlayerColor returns. Renderers
 * are either flat or grouped, and every renderer in a group shares one color. CloseObstacle plays
 * one of three exits, each ending with the object deactivated, and Setup fills empty references
 * from the hierarchy.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Obstacle : MonoBehaviour
{
    private GameObject thisGO;
    private Transform thisTR;

    /// <summary>
    /// One color per flat renderer or per group, in the same order as the array it colors.
    /// </summary>
    private List<CustomColor> meshColors;
    /// <summary>
    /// Chosen by ColorManager.GetColors; it is one of meshColors unless dontIncludePlayerColor is
    /// set, in which case it is removed from them.
    /// </summary>
    private CustomColor targetPlayerColor;

    private Effect_RotateLock effect_rotateLock;
    private Effect_Move effect_Move;

    /// <summary>
    /// Also read by Effect_Rotate to scale rotation speed with the score.
    /// </summary>
    [HideInInspector]
    public Ui_Manager uimanager;

    [Header("Animation Values")]
    public bool dontAnimate;
    public bool customAnimation;
    public Transform[] customAnimationTransforms;
    /// <summary>
    /// Local positions captured in Awake and restored on each enable, since the custom exit slides
    /// these transforms away.
    /// </summary>
    private Vector3[] customAnimationStartPos;
    public float customAnimationTime = 0.5f;

    [Header("Colliders")]
    public Collider[] ObstaclesCollider;
    public Collider ActivationCollider;
    public Collider DeActivationCollider;

    public bool simpleRenderers = true;
    [Header("Renderers")]
    public bool dontIncludePlayerColor;

    public MeshRenderer[] meshRenderers;

    public GroupRenderers[] groupRenderers;

    private bool hasNoRenderers;

    [Header("Outline Values")]
    public float outlineWidth;
    public float zCorrection;

    private void Awake()
    {
        thisGO = gameObject;
        thisTR = transform;

        effect_rotateLock = GetComponent<Effect_RotateLock>();
        effect_Move = GetComponent<Effect_Move>();

        uimanager = GameObject.FindGameObjectWithTag("Ui_Manager").GetComponent<Ui_Manager>();

        // This runs in Awake, so renderer references must already be filled in by then; reading
        // material gives each renderer its own material instance before the shader floats are set.
        SetUpOutline();

        if (customAnimation)
        {
            customAnimationStartPos = new Vector3[customAnimationTransforms.Length];

            for (int i = 0; i < customAnimationStartPos.Length; i++)
            {
                customAnimationStartPos[i] = customAnimationTransforms[i].localPosition;
            }
        }

        // Lets SetObstacleColors skip all work when neither renderer list has entries.
        hasNoRenderers = (meshRenderers.Length == 0 && groupRenderers.Length == 0);
    }

    private void OnEnable()
    {
        SetObstaclesCollider(true);
        SetActivationCollider(true);
        SetDeActivationCollider(true);

        // The default exit tweens the scale to zero, so without this reset a reused obstacle would
        // come back invisible.
        thisTR.localScale = new Vector3(1, 1, 1);

        SetObstacleColors(false);

        if (customAnimation)
        {
            for (int i = 0; i < customAnimationStartPos.Length; i++)
            {
                customAnimationTransforms[i].DOKill();

                customAnimationTransforms[i].localPosition = customAnimationStartPos[i];
            }
        }
    }

    public void SetObstacleColors(bool keepPlayerColor)
    {
        if (hasNoRenderers)
        {
            return;
        }

        if (simpleRenderers)
        {
            SetObstacleColors_Simple(keepPlayerColor);
        }
        else
        {
            SetObstacleColors_Group(keepPlayerColor);
        }
    }

    private void SetObstacleColors_Simple(bool keepPlayerColor)
    {
        // Without a player there is no reference color, and the renderers keep whatever colors
        // they last had.
        if(uimanager.playerMovement == null)
        {
            return;
        }

        // With the player color excluded, GetColors sets the target aside from the list, so no
        // renderer shows it, and the player's own color is not kept either.
        if (dontIncludePlayerColor)
        {
            keepPlayerColor = false;
        }

        int meshRenderersCount = meshRenderers.Length;

        CustomColor playerColor = uimanager.playerMovement.myColor;

        // With the player color included and kept, 3 renderers get two random colors other than
        // the player's, with the target drawn from those two, and then the player's own color
        // last. The loop indexes meshColors by renderer, so it must hold one entry per renderer.
        meshColors = uimanager.colorManager.GetColors(meshRenderersCount, playerColor.colorString, keepPlayerColor, !dontIncludePlayerColor, out targetPlayerColor);

        for (int i = 0; i < meshRenderersCount; i++)
        {
            // Each renderer's object is renamed to its color string, so the name matches the color
            // just applied.
            meshRenderers[i].gameObject.name = meshColors[i].colorString;
            meshRenderers[i].material.SetColor("_Color", meshColors[i].colorValue);
        }
    }

    private void SetObstacleColors_Group(bool keepPlayerColor)
    {
        if (uimanager.playerMovement == null)
        {
            return;
        }

        if (dontIncludePlayerColor)
        {
            keepPlayerColor = false;
        }

        int groupRenderersCount = groupRenderers.Length;

        int meshRenderersCount;

        CustomColor playerColor = uimanager.playerMovement.myColor;

        meshColors = uimanager.colorManager.GetColors(groupRenderersCount, playerColor.colorString, keepPlayerColor, !dontIncludePlayerColor, out targetPlayerColor);

        // Colors are drawn per group, so every renderer in group i gets meshColors[i].
        for (int i = 0; i < groupRenderersCount; i++)
        {
            meshRenderersCount = groupRenderers[i].meshRenderers.Count;

            for (int j = 0; j < meshRenderersCount; j++)
            {
                groupRenderers[i].meshRenderers[j].gameObject.name = meshColors[i].colorString;
                groupRenderers[i].meshRenderers[j].material.SetColor("_Color", meshColors[i].colorValue);
            }
        }
    }

    public CustomColor GetPlayerColor()
    {
        return targetPlayerColor;
    }

    public void SetObstaclesCollider(bool state)
    {
        for (int i = ObstaclesCollider.Length - 1; i >= 0; i--)
        {
            ObstaclesCollider[i].enabled = state;
        }
    }

    public void SetActivationCollider(bool state)
    {
        ActivationCollider.enabled = state;
    }

    public void SetDeActivationCollider(bool state)
    {
        DeActivationCollider.enabled = state;
    }

    public void CloseObstacle()
    {
        if (dontAnimate)
        {
            thisGO.SetActive(false);
        }
        else if (customAnimation)
        {
            // Freezes Effect_Move's scrolling before the slides start.
            if (effect_Move != null)
            {
                effect_Move.Stop();
            }

            for (int i = 0; i < customAnimationTransforms.Length; i++)
            {
                Vector3 currentResult = customAnimationTransforms[i].localPosition;
                float change;
                // Parts move 3 units further from x = 0 on their own side: a part at x -1.2 ends
                // at -4.2, and one at 0 or to the right moves right.
                if (currentResult.x < 0)
                {
                    change = -3;
                }
                else
                {
                    change = 3;
                }
                // Each slide's completion deactivates the object, so the obstacle is gone once the
                // first slide ends.
                customAnimationTransforms[i].DOLocalMoveX(currentResult.x + change, customAnimationTime).OnComplete(() => thisGO.SetActive(false));
            }
        }
        else
        {
            // Scale is set to 1 first so the 0.5-second shrink always starts from full size.
            thisTR.localScale = new Vector3(1, 1, 1);
            thisTR.DOScale(0, 0.5f).SetEase(Ease.OutCirc).OnComplete(() => thisGO.SetActive(false));
        }
    }

    /// <summary>
    /// Only Effect_RotateLock is started here; the other effects run from their own enable or
    /// update hooks.
    /// </summary>
    public void PlayEffects()
    {
        if (effect_rotateLock != null)
        {
            effect_rotateLock.Play();
        }
    }

    /// <summary>
    /// Fills any empty renderer or collider reference from the hierarchy and leaves set ones
    /// untouched; renderers and obstacle colliders come from the first child's descendants.
    /// </summary>
    public void Setup()
    {
        if (simpleRenderers)
        {
            if (meshRenderers.Length == 0)
            {
                meshRenderers = transform.GetChild(0).GetComponentsInChildren<MeshRenderer>();
            }
        }
        else
        {
            if (groupRenderers.Length == 0)
            {
                // Grouped mode makes one group per distinct GameObject name, in first-seen order:
                // renderers named A, B, A become groups [A, A] and [B].
                MeshRenderer[] allMeshRenderers = transform.GetChild(0).GetComponentsInChildren<MeshRenderer>();

                List<string> differentNames = new List<string>();
                int differentCount = 0;

                for (int i = 0; i < allMeshRenderers.Length; i++)
                {
                    if (!differentNames.Contains(allMeshRenderers[i].gameObject.name))
                    {
                        differentNames.Add(allMeshRenderers[i].gameObject.name);
                        differentCount++;
                    }
                }

                groupRenderers = new GroupRenderers[differentCount];

                for (int i = 0; i < differentCount; i++)
                {
                    groupRenderers[i] = new GroupRenderers();
                    groupRenderers[i].meshRenderers = new List<MeshRenderer>();

                    for (int j = 0; j < allMeshRenderers.Length; j++)
                    {
                        if (differentNames[i] == allMeshRenderers[j].gameObject.name)
                        {
                            groupRenderers[i].meshRenderers.Add(allMeshRenderers[j]);
                        }
                    }
                }
            }
        }

        if (ObstaclesCollider.Length == 0)
        {
            ObstaclesCollider = transform.GetChild(0).GetComponentsInChildren<Collider>();
        }
        if (ActivationCollider == null)
        {
            // The trigger colliders are looked up as children named ChunkActivation and
            // ChunkDeActivation.
            ActivationCollider = transform.Find("ChunkActivation").GetComponent<Collider>();
        }
        if (DeActivationCollider == null)
        {
            DeActivationCollider = transform.Find("ChunkDeActivation").GetComponent<Collider>();
        }
    }

    /// <summary>
    /// Pushes outlineWidth and zCorrection into each renderer's _Outline and _ZSmooth shader
    /// properties, walking either the flat array or every group depending on simpleRenderers.
    /// </summary>
    public void SetUpOutline()
    {
        if (simpleRenderers)
        {
            for (int i = meshRenderers.Length - 1; i >= 0; i--)
            {
                meshRenderers[i].material.SetFloat("_Outline", outlineWidth);
                meshRenderers[i].material.SetFloat("_ZSmooth", zCorrection);
            }
        }
        else
        {
            int groupRenderersCount = groupRenderers.Length;

            int totalCount;

            for (int i = 0; i < groupRenderersCount; i++)
            {
                totalCount = groupRenderers[i].meshRenderers.Count;

                for (int j = 0; j < totalCount; j++)
                {
                    groupRenderers[i].meshRenderers[j].material.SetFloat("_Outline", outlineWidth);
                    groupRenderers[i].meshRenderers[j].material.SetFloat("_ZSmooth", zCorrection);
                }
            }
        }
    }

    /// <summary>
    /// One set of renderers that SetObstacleColors_Group paints in a single color.
    /// </summary>
    [System.Serializable]
    public class GroupRenderers
    {
        public List<MeshRenderer> meshRenderers;
    }
}
