/*
 * Holds the configured palette and hands out colors chosen relative to a named one: random picks,
 * a pick other than that color, and sets of distinct colors for obstacles with one set aside as
 * the player's target. Awake indexes the array and builds a name lookup. Every method that takes a
 * color string reads that lookup, so the string must name a configured color or the dictionary
 * indexer throws.
 */
using System.Collections.Generic;
using UnityEngine;

public class ColorManager : MonoBehaviour
{

    public CustomColor[] customColors;

    private Dictionary<string, CustomColor> customColorsDict = new Dictionary<string, CustomColor>();

    private int length;

    private int lastRandom = -1;

    private void Awake()
    {
        // Each color stores its array position so that RemoveAt on a fresh copy of the array drops
        // exactly that entry; Add throws if two entries share a colorString.
        length = customColors.Length;
        for (int i = 0; i < length; i++)
        {
            customColors[i].index = i;
            customColorsDict.Add(customColors[i].colorString, customColors[i]);
        }
    }

    public CustomColor GetDifferentColor(string removeColor)
    {
        List<CustomColor> colorList = new List<CustomColor>(customColors);

        colorList.RemoveAt(customColorsDict[removeColor].index);

        return colorList[Random.Range(0, colorList.Count)];
    }

    /// <summary>
    /// amount is adjusted so GetColors_Logic draws one extra when the player color must be pulled
    /// out, and one fewer when the removed color is appended back. With 3 requested, the player
    /// color excluded and the remove color kept, 3 becomes 4 then 3; the pick removes one and the
    /// append brings the list back to 3.
    /// </summary>
    public List<CustomColor> GetColors(int amount, string removeColor, bool keepTheRemoveColor , bool playerColorIncluded, out CustomColor playerColor)
    {
        if (!playerColorIncluded)
        {
            amount++;
        }
        if (keepTheRemoveColor)
        {
            amount--;
        }

        List<CustomColor> colorList = GetColors_Logic(removeColor, amount);

        int random = Random.Range(0, colorList.Count);

        playerColor = colorList[random];

        if (!playerColorIncluded)
        {
            colorList.RemoveAt(random);
        }
        if (keepTheRemoveColor)
        {
            colorList.Add(customColorsDict[removeColor]);
        }
        return colorList;
    }

    private List<CustomColor> GetColors_Logic(string removeColor, int amount)
    {
        List<CustomColor> colorList = new List<CustomColor>(customColors);

        colorList.RemoveAt(customColorsDict[removeColor].index);

        // Leaves amount entries: with 6 colors and amount 3, the copy drops to 5 and then 6 - 4 =
        // 2 more are removed at random.
        int removeCount = length - (amount + 1);

        for (int i = 0; i < removeCount; i++)
        {
            colorList.RemoveAt(Random.Range(0, colorList.Count));
        }
        return colorList;
    }

    public CustomColor NameToCustomColor(string name)
    {
        if (customColorsDict.ContainsKey(name))
        {
            return customColorsDict[name];
        }
        return customColors[0];
    }

    public CustomColor GetRandomCustomColor()
    {
        return customColors[Random.Range(0, customColors.Length)];
    }
    /// <summary>
    /// With at least two colors it never repeats the previous index: it moves to a random index
    /// below or above it, and it is forced upward from 0 and downward from the last index.
    /// </summary>
    public CustomColor GetRandomCustomColor_Sequence()
    {
        int newIndex;

        if (lastRandom == -1)
        {
            newIndex = Random.Range(0, customColors.Length);
        }
        else
        {
            bool previous;
            if (lastRandom == 0)
            {
                previous = false;
            }
            else if (lastRandom == customColors.Length - 1)
            {
                previous = true;
            }
            else
            {
                previous = Random.Range(0, 2) == 0;
            }

            if (previous)
            {
                newIndex = Random.Range(0, lastRandom);
            }
            else
            {
                newIndex = Random.Range(lastRandom + 1, customColors.Length);
            }
        }

        lastRandom = newIndex;

        return customColors[newIndex];
    }
}

[System.Serializable]
public class CustomColor
{
    public string colorString;

    public Color colorValue;

    public Color colorValue_Gradient;

    [HideInInspector]
    public int index;
}
