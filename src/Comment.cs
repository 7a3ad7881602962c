/*
 * Holds a free-text note, edited as a multi-line box in the Inspector.
 */
using UnityEngine;

public class Comment : MonoBehaviour
{
	[TextArea]
	public string comment;
}
