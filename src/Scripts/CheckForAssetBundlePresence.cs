/*
 * Turns this object on or off depending on whether a file named by assetBundle, lowercased, exists
 * in StreamingAssets; for example "Levels" is looked for as streamingAssetsPath/levels.
 */
using System.IO;
using UnityEngine;

public class CheckForAssetBundlePresence : MonoBehaviour
{
    public string assetBundle;

    private void OnEnable()
    {
        HideIfMissing();
    }

    void Start()
    {
        HideIfMissing();
    }

    /*If this bundle is missing checked manually*/
    private void HideIfMissing()
    {
        string url = Path.Combine(Application.streamingAssetsPath, assetBundle.ToLower());
        if (File.Exists(url))
        {
            this.gameObject.SetActive(true);
        }
        else
        {
            // Once inactive, the object stays hidden until something else reactivates it, which
            // runs the check again.
            this.gameObject.SetActive(false);
        }
    }
}
