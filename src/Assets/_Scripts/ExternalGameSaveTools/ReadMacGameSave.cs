/*
 * Debug tool that reads two property-list files from fixed project paths with PlistCS and logs
 * every top-level key and value through Debug.LogError.
 */
using UnityEngine;
using System.Collections.Generic;
using PlistCS; // handles the unity pref file

public class ReadMacGameSave : MonoBehaviour
{
    public static void GetCurrentUserSave()
    {

        Debug.LogError("OPEN SAVE PLIST");

        // The cast needs the plist root to be a dictionary; only top-level entries are logged,
        // each value as whatever its ToString returns.
        Dictionary<string, object> plist = (Dictionary<string, object>)Plist.readPlist("Assets/_Scripts/ExternalGameSaves/unity.DefaultCompany.Redwall_Scout.plist");

        foreach (KeyValuePair<string, object> item in plist)
        {
            Debug.LogError("...." + item.Key + ": " + item.Value.ToString());
        }


        Debug.LogError("OPEN TEST PLIST");
        plist = (Dictionary<string, object>)Plist.readPlist("Assets/_Scripts/ExternalGameSaves/test.plist");

        foreach (KeyValuePair<string, object> item in plist)
        {
            Debug.LogError("...." + item.Key + ": " + item.Value.ToString());
        }
    }
}
