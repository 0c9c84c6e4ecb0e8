/*
 * Serializable record that ties a player's column name to its game and shop objects, its movement
 * component and its outline width.
 */
using UnityEngine;

[System.Serializable]
public class PlayersValues
{
    public string           columnName;
    public GameObject       player;
    public GameObject       shopPlayer;
    public PlayerMovement   playerMovement;
    public float            outlineWidth;
}
