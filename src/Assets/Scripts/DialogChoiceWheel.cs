using UnityEngine;

// The dialog's wheel of response choices (the DialogManager holds a reference to it; the choices themselves are DialogChoice buttons).
public class DialogChoiceWheel : MonoBehaviour
{
}
