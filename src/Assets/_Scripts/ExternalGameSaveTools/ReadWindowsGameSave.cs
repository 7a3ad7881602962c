/*
 * Debug tool that logs, as errors, the names of the immediate subkeys of the current user's
 * registry hive; it neither descends into them nor reads values.
 */
using UnityEngine;
using Microsoft.Win32;

public class ReadWindowsGameSave : MonoBehaviour
{
    public static void GetCurrentUserRegistry()
    {
        PrintKeys(Registry.CurrentUser);
    }

    static void PrintKeys(RegistryKey rkey)
    {
        string[] regs = rkey.GetSubKeyNames();
        int nCount = 0;

        Debug.LogError("Subkeys of " + rkey.Name);
        Debug.LogError("-----------------------------------------------");

        foreach (string s in regs)
        {
            Debug.LogError(s);
            nCount++;
        }
    }
}
