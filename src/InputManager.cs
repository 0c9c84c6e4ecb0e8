/*
 * Turns one pointer's horizontal drag into steering for the assigned PlayerMovement, and uses taps
 * to start or resume play. The first pointer to begin dragging is tracked until its drag ends, and
 * other pointers are ignored. SetPlayer must run before any drag, because the drag handlers call
 * the player directly.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InputManager : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerDownHandler
{
    /// <summary>
    /// -2 marks that no pointer is tracked; OnDisable clears it so a drag cut off by disabling does
    /// not lock out later pointers.
    /// </summary>
    private int fingerID = -2;

    private float lastPosX;
    private float sizeX;

    public void SetPlayer(PlayerMovement pm)
    {
        this.pm = pm;
    }

    private PlayerMovement pm;
    private Ui_Manager uimanager;
    private GameController gameController;

    private void Awake()
    {
        sizeX = GetComponent<RectTransform>().rect.size.y;

        uimanager = GameObject.FindGameObjectWithTag("Ui_Manager").GetComponent<Ui_Manager>();
        gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
    }
    private void OnDisable()
    {
        fingerID = -2;
    }
    public void OnDrag(PointerEventData eventData)
    {
        if (fingerID == eventData.pointerId)
        {
            // Passes the pixel change since the last event divided by the rect's height, so a
            // 54-pixel move on a 1080-high rect steers by 0.05.
            pm.Steer(GetDistancePercent(eventData.position.x - lastPosX));

            lastPosX = eventData.position.x;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if(fingerID == eventData.pointerId)
        {
            pm.SteerEnd(GetDistancePercent(eventData.position.x - lastPosX));

            fingerID = -2;
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if(fingerID == -2)
        {
            fingerID = eventData.pointerId;

            lastPosX = eventData.position.x;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Taps act only while play is stopped and no drag is tracked; they resume after a revive
        // or otherwise start a new game.
        if (gameController.gameCanPlay)
        {
            return;
        }

        if (fingerID == -2)
        {
            if (!uimanager.isRevive)
            {
                uimanager.StartGame();
            }
            else
            {
                uimanager.ContinueRevive();
            }
        }
    }

    private float GetDistancePercent(float x)
    {
        return x / sizeX;
    }

}
