/*
 * Holds one objective row's icon, text and layout group for filling.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NotebookObjectiveEntry : MonoBehaviour {
	public Image icon;
	public TMP_Text text;

	public LayoutGroup layoutGroup;
}
