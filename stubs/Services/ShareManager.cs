// Stand-in for the native share sheet: composes the share text and prints it instead of opening the sheet.
using UnityEngine;

public class ShareManager : MonoBehaviour
{
    public string lastShared { get; private set; }

    public void Share (int score)
    {
        lastShared = "I scored " + score + " points! Can you beat me?";
        print("Share: " + lastShared);
    }
}
