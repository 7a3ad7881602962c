using UnityEngine;
using System.Collections.Generic;



/// <summary>
/// Each Activate runs one inner list and advances the index, wrapping back to the first list after
/// the last. rotatingList must not be empty, or the modulo throws DivideByZeroException.
/// </summary>
public class RevolvingActivatableList : Activatable
{
    [System.Serializable]
    public class ActivatableList
    {
        /// <summary>
        /// Name of the specific activatable list.
        /// </summary>
        public string name = "Activatable List";
        /// <summary>
        /// List of activatables to be triggered in this particular point in the revolving list.
        /// </summary>
        public List<Activatable> activatables;
    }

    /// <summary>
    /// List of activatable lists. Each list gets activated in the order of elements when this activatable is activated.
    /// When the end of the list is reached, the revolving list will start it over.
    /// </summary>
    public List<ActivatableList> rotatingList = new List<ActivatableList>();
    public int listIndexToActivate;

    /// <summary>
    /// Editor-only clamp into 0 to Count-1. With an empty list this sets the index to -1.
    /// </summary>
    void OnValidate()
    {
        if(listIndexToActivate < 0 || rotatingList == null)
        {
            listIndexToActivate = 0;
        } else if(listIndexToActivate >= rotatingList.Count)
        {
            listIndexToActivate = rotatingList.Count - 1;
        }
    }


	protected override void VirtualActivate ()
    {
        if (rotatingList != null && rotatingList[listIndexToActivate] != null)
        {
            for (int i = 0; i < rotatingList[listIndexToActivate].activatables.Count; i++)
            {
                rotatingList[listIndexToActivate].activatables[i].Activate();
            }
        }
        // Advances even when the current entry is null. For example, with 3 lists, index 2 goes to
        // 0.
        listIndexToActivate = (listIndexToActivate + 1) % rotatingList.Count;
	}

    public void Revolve()
    {
        listIndexToActivate = (listIndexToActivate + 1) % rotatingList.Count;
    }

    /// <summary>
    /// Sets the index directly, wrapped by the list count: with 3 lists, 4 becomes 1. A negative
    /// value stays negative, since the C# % keeps the sign.
    /// </summary>
    public void Revolve(int listIndex)
    {
        listIndexToActivate = listIndex % rotatingList.Count;
    }
}
