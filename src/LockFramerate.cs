/*
 * At Start, sets Application.targetFrameRate to 30, 60 or 120 from the chosen cap; none or any
 * other value sets -1, which leaves the rate to the platform default.
 */
using UnityEngine;

public class LockFramerate : MonoBehaviour
{
	public enum framerate
	{
		none = 0,
		fps30 = 1,
		fps60 = 2,
		fps120 = 3
	}
	public framerate framerateCap;

	private void Start()
	{
		switch (framerateCap)
		{
			case framerate.fps30:
				Application.targetFrameRate = 30;
				break;
			case framerate.fps60:
				Application.targetFrameRate = 60;
				break;
			case framerate.fps120:
				Application.targetFrameRate = 120;
				break;
			default:
				Application.targetFrameRate = -1;
				break;
		}
	}
}
