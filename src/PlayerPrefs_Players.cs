using UnityEngine;

/// <summary>
/// The shop's balls; each one's status is saved under its columnName.
/// </summary>
public class PlayerPrefs_Players : MonoBehaviour
{
    [Header("Players")]
    public PlayersSetUp[]   Players_SetUp;

    private const string    selectedPlayerKey = "SelectedPlayer";

    private void Awake() 
    {
        for (int i = 0; i < Players_SetUp.Length; i++)
        {
            Players_SetUp[i].index  = i;
            // The inspector's status is the default; a saved one wins.
            Players_SetUp[i].status = PlayerPrefs.GetString(Players_SetUp[i].columnName, Players_SetUp[i].status);
        }
    }

    public static void UnLockPlayer (string columnName)
    {
        PlayerPrefs.SetString(columnName, "unlocked");
    }

    public static string LoadSelectedPlayer_Name ()
    {
        return PlayerPrefs.GetString(selectedPlayerKey, "");
    }

    public static void SaveSelectedPlayer_Name (string name)
    {
        PlayerPrefs.SetString(selectedPlayerKey, name);
    }
}

[System.Serializable]
public class PlayersSetUp
{
    public string       columnName;
    /// <summary>
    /// "locked" or "unlocked".
    /// </summary>
    public string       status;
    public int          price;
    public Sprite       shopSprite;
    public GameObject   player;
    public float        outlineWidth;

    [HideInInspector]
    public int          index;
}
