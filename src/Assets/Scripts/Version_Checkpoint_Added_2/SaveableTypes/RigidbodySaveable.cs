/*
 * Saves and restores a chosen set of physics and transform values for every rigidbody in a list.
 * Inspector flags pick which values are written. Each key is the value's name plus the body's list
 * index, such as "velocity0" or "mass2". So save and load must use the same list order and the
 * same flags. Vectors are stored as "x:y:z", booleans as "t" or "f", and constraints as an
 * integer. On load, values are applied only when the stored uniqueId matches this saveable's.
 */
using System.Collections.Generic;
using UnityEngine;
using CMSimpleJSON;

public class RigidbodySaveable : Saveable
{
    /// <summary>
    /// DontSave skips the value; Local uses the transform's values relative to its parent; World
    /// uses world-space position and Euler angles.
    /// </summary>
    public enum TransformValueSaveType { DontSave, Local, World }

    /// <summary>
    /// A body's index here becomes its key suffix. Reordering the list between saving and loading
    /// gives each body another body's data.
    /// </summary>
    public List<Rigidbody> myRigidbodies;

    [Header("What Values should be saved")]
    public bool saveVelocity;
    public bool saveAngularVelocity;
    public bool saveMass;
    public bool saveDrag;
    public bool saveAngularDrag;
    public bool saveUseGravity;
    public bool saveIsKinematic;
    public bool saveConstraints;
    public TransformValueSaveType positionSaveType;
    public TransformValueSaveType rotationSaveType;

    public override JSONClass SaveMe()
    {
        JSONClass theData = base.SaveMe();
        try
        {
            if (myRigidbodies != null)
            {
                // Every enabled value for body i gets the suffix i, so one JSON object holds all
                // bodies side by side.
                for (int i = 0; i < myRigidbodies.Count; i++)
                {
                    if (saveVelocity)
                    {
                        // A velocity of (1, -2.5, 0) on the first body is stored as "velocity0" =
                        // "1:-2.5:0".
                        theData["velocity" + i] = myRigidbodies[i].velocity.x + ":" + myRigidbodies[i].velocity.y + ":" + myRigidbodies[i].velocity.z;
                    }
                    if (saveAngularVelocity)
                    {
                        theData["angularVelocity" + i] = myRigidbodies[i].angularVelocity.x + ":" + myRigidbodies[i].angularVelocity.y + ":" + myRigidbodies[i].angularVelocity.z;
                    }
                    if (saveMass)
                    {
                        theData["mass" + i] = myRigidbodies[i].mass.ToString();
                    }
                    if (saveDrag)
                    {
                        theData["drag" + i] = myRigidbodies[i].drag.ToString();
                    }
                    if (saveAngularDrag)
                    {
                        theData["angularDrag" + i] = myRigidbodies[i].angularDrag.ToString();
                    }
                    if (saveUseGravity)
                    {
                        // Load compares against "t", so any other stored text reads back as false.
                        theData["useGravity" + i] = myRigidbodies[i].useGravity ? "t" : "f";
                    }
                    if (saveIsKinematic)
                    {
                        theData["isKinematic" + i] = myRigidbodies[i].isKinematic ? "t" : "f";
                    }
                    if (saveConstraints)
                    {
                        // The constraint flags are stored as their combined integer, so the whole
                        // bitmask restores through one key.
                        theData["constraints" + i] = ((int)myRigidbodies[i].constraints).ToString();
                    }
                    if (positionSaveType != TransformValueSaveType.DontSave)
                    {
                        Vector3 temp;
                        // DontSave was ruled out just above, so only Local or World reaches this
                        // switch.
                        switch (positionSaveType)
                        {
                            case TransformValueSaveType.Local:
                                temp = myRigidbodies[i].transform.localPosition;
                                break;
                            case TransformValueSaveType.World:
                                temp = myRigidbodies[i].transform.position;
                                break;
                            default:
                                temp = Vector3.zero;
                                break;
                        }
                        theData["position" + i] = temp.x + ":" + temp.y + ":" + temp.z;
                    }
                    if (rotationSaveType != TransformValueSaveType.DontSave)
                    {
                        Vector3 temp;
                        switch (rotationSaveType)
                        {
                            case TransformValueSaveType.Local:
                                temp = myRigidbodies[i].transform.localEulerAngles;
                                break;
                            case TransformValueSaveType.World:
                                temp = myRigidbodies[i].transform.eulerAngles;
                                break;
                            default:
                                temp = Vector3.zero;
                                break;
                        }
                        theData["rotation" + i] = temp.x + ":" + temp.y + ":" + temp.z;
                    }
                }
            }
        }
        catch (System.Exception ex)
        {
            throw ex;
        }
        return theData;
    }
    public override void LoadMe(JSONNode loadedData)
    {
        base.LoadMe(loadedData);
        try
        {
            if ((string)loadedData["uniqueId"] == uniqueId)
            {
                if (myRigidbodies != null)
                {
                    // One vector is reused for every field and body. Only the rotation step resets
                    // it, so a position entry that is missing or has too few parts reuses the last
                    // vector parsed in this load, or zero if none was parsed yet.
                    Vector3 tempVector = Vector3.zero;
                    string[] tempValues;
                    for (int i = 0; i < myRigidbodies.Count; i++)
                    {
                        if (saveVelocity)
                        {
                            string tempString = loadedData["velocity" + i];
                            // A missing or empty entry leaves the body's current velocity as it
                            // is.
                            if (!string.IsNullOrEmpty(tempString))
                            {
                                tempValues = tempString.Split(':');
                                // Only a string with at least three parts is applied; with fewer,
                                // the velocity is not changed.
                                if (tempValues.Length > 2)
                                {
                                    tempVector.x = float.Parse(tempValues[0]);
                                    tempVector.y = float.Parse(tempValues[1]);
                                    tempVector.z = float.Parse(tempValues[2]);
                                    myRigidbodies[i].velocity = tempVector;
                                }
                            }
                        }
                        if (saveAngularVelocity)
                        {
                            string tempString = loadedData["angularVelocity" + i];
                            if (!string.IsNullOrEmpty(tempString))
                            {
                                tempValues = tempString.Split(':');
                                if (tempValues.Length > 2)
                                {
                                    tempVector.x = float.Parse(tempValues[0]);
                                    tempVector.y = float.Parse(tempValues[1]);
                                    tempVector.z = float.Parse(tempValues[2]);
                                    myRigidbodies[i].angularVelocity = tempVector;
                                }
                            }
                        }
                        if (saveMass)
                        {
                            // Mass, drag and angular drag are read straight from the node, with no
                            // empty check as the vector values have.
                            myRigidbodies[i].mass = loadedData["mass" + i].AsFloat;
                        }
                        if (saveDrag)
                        {
                            myRigidbodies[i].drag = loadedData["drag" + i].AsFloat;
                        }
                        if (saveAngularDrag)
                        {
                            myRigidbodies[i].angularDrag = loadedData["angularDrag" + i].AsFloat;
                        }
                        if (saveUseGravity)
                        {
                            // Only the exact text "t" enables gravity; every other stored value
                            // disables it.
                            myRigidbodies[i].useGravity = loadedData["useGravity" + i].Value == "t";
                        }
                        if (saveIsKinematic)
                        {
                            myRigidbodies[i].isKinematic = loadedData["isKinematic" + i].Value == "t";
                        }
                        if (saveConstraints)
                        {
                            // The stored integer is cast back to the flags enum, restoring every
                            // frozen axis at once.
                            myRigidbodies[i].constraints = (RigidbodyConstraints)loadedData["constraints" + i].AsInt;
                        }
                        if (positionSaveType != TransformValueSaveType.DontSave)
                        {
                            // Unlike velocity, the position below is assigned even if this entry
                            // was missing or malformed.
                            string tempString = loadedData["position" + i];
                            if (!string.IsNullOrEmpty(tempString))
                            {
                                tempValues = tempString.Split(':');
                                if (tempValues.Length > 2)
                                {
                                    tempVector.x = float.Parse(tempValues[0]);
                                    tempVector.y = float.Parse(tempValues[1]);
                                    tempVector.z = float.Parse(tempValues[2]);
                                }
                            }
                            switch (positionSaveType)
                            {
                                case TransformValueSaveType.Local:
                                    myRigidbodies[i].transform.localPosition = tempVector;
                                    break;
                                case TransformValueSaveType.World:
                                    myRigidbodies[i].transform.position = tempVector;
                                    break;
                                default:
                                    break;
                            }
                        }
                        if (rotationSaveType != TransformValueSaveType.DontSave)
                        {
                            // Resetting to zero means a missing or malformed rotation entry
                            // applies zero angles and does not carry over a previous vector.
                            tempVector = Vector3.zero;
                            string tempString = loadedData["rotation" + i];
                            if (!string.IsNullOrEmpty(tempString))
                            {
                                tempValues = tempString.Split(':');
                                if (tempValues.Length > 2)
                                {
                                    tempVector.x = float.Parse(tempValues[0]);
                                    tempVector.y = float.Parse(tempValues[1]);
                                    tempVector.z = float.Parse(tempValues[2]);
                                }
                            }
                            // The same setting picks where the value is written, so rotations
                            // saved as Local are applied to localEulerAngles again.
                            switch (rotationSaveType)
                            {
                                case TransformValueSaveType.Local:
                                    myRigidbodies[i].transform.localEulerAngles = tempVector;
                                    break;
                                case TransformValueSaveType.World:
                                    myRigidbodies[i].transform.eulerAngles = tempVector;
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
        }
        catch (System.Exception ex)
        {
            throw ex;
        }
    }
}
