/*
 * Derives from BaseAI and overrides Think with an empty body.
 */
using UnityEngine;

public class EnemyAI : BaseAI
{

	#region Implementation
	protected override void Think()
	{
	}

	#endregion
}
