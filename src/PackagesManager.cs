/*
 * Inspector settings naming the target app store and each store's rating page URL.
 */
using UnityEngine;

public class PackagesManager : MonoBehaviour
{
    [Header("Store")]
    public App_Stores   whichStore;

    [Header("Rate Urls")]
    public string       GoogleUrlRate;
    public string       IOSUrlRate;
    public string       AmazonUrlRate;
}
