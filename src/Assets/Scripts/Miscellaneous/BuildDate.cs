/*
 * Shows "Build: " and the last write time of the running assembly's file, in the given format, on
 * this object's Text component.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class BuildDate : MonoBehaviour
{
    [Tooltip("Date/time format.")]
    public string format = "yyyyddMMHH";

    void Start()
    {
        var fileInfo = new FileInfo(Assembly.GetExecutingAssembly().Location);
        var creationDate = fileInfo.LastWriteTime;
        GetComponent<Text>().text = "Build: " + creationDate.ToString(format);
    }
}
