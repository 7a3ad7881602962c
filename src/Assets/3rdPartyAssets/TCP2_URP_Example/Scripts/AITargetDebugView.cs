/*
 * Draws debug overlays with GL immediate mode in OnPostRender. It draws red lines from each AI's
 * eyes (or its transform) to its current target, green cubes on AI targets, red cubes on footstep
 * markers, blue cubes on scent prints, and cyan lines along each AI's NavMesh path. Nothing is
 * drawn unless the DebugMode instance is active with the matching flag, in a debug build or the
 * editor. All drawing shares one static material, which is built lazily.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

public class AITargetDebugView : MonoBehaviour
{
	#region Members
	/// <summary>
	/// Filled once in Start, so AIs and targets created later are never drawn.
	/// </summary>
	private List<Base_Sense_AI> AIList;
	private List<AITarget> targetList;
	private List<FootstepMarker> footstepMarkers;
	private List<ScentPrint> scentPrints;
	private Slingshot slingshot;
	private Wayglass spyglass;
	/// <summary>
	/// Static, so it is shared by every instance and built once by CreateLineMaterial.
	/// </summary>
	static Material lineMaterial;
	#endregion

	static void CreateLineMaterial()
	{
		// Unity's bool conversion is false for null or destroyed objects, so the material is
		// rebuilt only when it is missing.
		if( !lineMaterial )
		{
			// Unity has a built-in shader that is useful for drawing
			// simple colored things.
			var shader = Shader.Find("Hidden/Internal-Colored");
			lineMaterial = new Material( shader );
			// Hidden and not saved with the scene, so it outlives scene loads.
			lineMaterial.hideFlags = HideFlags.HideAndDontSave;
			// Turn on alpha blending.
			lineMaterial.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
			lineMaterial.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
			// Turn off backface culling and depth writes.
			lineMaterial.SetInt("_Cull", (int)UnityEngine.Rendering.CullMode.Off);
			lineMaterial.SetInt("_ZWrite", 0);
		}
	}

	private void Start()
	{
		AIList = new List<Base_Sense_AI>(FindObjectsOfType<Base_Sense_AI>());
		targetList = new List<AITarget>(FindObjectsOfType<AITarget>());
	}

	void OnPostRender()
	{
		// Re-read on every call, unlike the AI and target lists, so markers added or removed since
		// Start are drawn.
		footstepMarkers = FootStepManager.instance.GetCurrentFootstepMarkers();
		scentPrints = FootStepManager.instance.GetCurrentScentPrints();

		if (DebugMode.instance != null && DebugMode.instance.active && DebugMode.instance.visualizeTargets)
        {
			if (Debug.isDebugBuild || Application.isEditor)
			{
				CreateLineMaterial();
				// set the current material
				lineMaterial.SetPass(0);
				// GL.QUADS takes vertices in groups of four, so DrawLine emits each line as a thin
				// quad.
				GL.PushMatrix();
				// Draw lines
				GL.Begin(GL.QUADS);

				//FOV markers
				for (int i = 0; i < AIList.Count; i++)
				{
					//Draw a line from the AI eyes to its targets
					if (AIList[i].currentTarget != null)
					{
						if(AIList[i].eyes != null)
							DrawLine(AIList[i].eyes.position, AIList[i].currentTarget.transform.position, Color.red);
						else
							DrawLine(AIList[i].transform.position, AIList[i].currentTarget.transform.position, Color.red);
					}
				}

				//AI Target markers draw cubes
				for (int i = 0; i < targetList.Count; i++)
				{
					// Player targets are drawn only when both tools are found and neither is
					// active; if either tool is never found, the player cube never appears.
					if (targetList[i].myType == AITargetManager.AITargetType.Player)
					{
						//Just lock to the player if we can
						if (spyglass == null || slingshot == null)
                        {
							// The tools may not exist at Start, so the lookup is retried on each
							// frame until both are found.
							InitTools();
						}
						//Hide the cube when a tool is active
						if(spyglass != null && !spyglass.wayglassActive && slingshot != null && !slingshot.slingshotActive)
							DrawCube(targetList[i].transform.position, new Color(0.0f, 1.0f, 0.0f, 1.0f));
					}
					else
                    {
						if(targetList[i] != null)
							DrawCube(targetList[i].transform.position, new Color(0.0f, 1.0f, 0.0f, 1.0f));
					}
				}

				if (FootStepManager.instance != null && footstepMarkers != null)
				{
					//Draw a cube on each footstep marker
					for (int i = 0; i < footstepMarkers.Count; i++)
					{
						if(footstepMarkers[i] != null)
							DrawCube(footstepMarkers[i].transform.position, new Color(1.0f, 0.0f, 0.0f, 1.0f));
					}
				}

				if (FootStepManager.instance != null && scentPrints != null)
				{
					//Draw a cube on each scent print
					for (int i = 0; i < scentPrints.Count; i++)
					{
						if (scentPrints[i] != null)
							DrawCube(scentPrints[i].transform.position, new Color(0.0f, 0.0f, 1.0f, 1.0f));
					}
				}

				

				// End and PopMatrix must pair with the Begin and PushMatrix above, or later GL
				// calls inherit the open state.
				GL.End();
				GL.PopMatrix();
			}
		}

		if (DebugMode.instance != null && DebugMode.instance.active && DebugMode.instance.visualizePaths)
        {
			if (Debug.isDebugBuild || Application.isEditor)
			{
				CreateLineMaterial();
				// set the current material
				lineMaterial.SetPass(0);
				GL.PushMatrix();
				// Draw lines
				GL.Begin(GL.QUADS);

				//AI path markers
				for (int i = 0; i < AIList.Count; i++)
				{
					DrawPath(AIList[i]);
				}
				GL.End();
				GL.PopMatrix();
			}
		}
	}

	#region Draw Functions
	/// <summary>
	/// Builds a ribbon 0.1 units tall: for a line from (0,1,0) to (4,1,0), the vertices sit at y
	/// 1.05 and 0.95 at each end.
	/// </summary>
	private void DrawLine(Vector3 AIPos, Vector3 targetPos, Color color)
	{
		GL.Color(color);
		GL.Vertex3(AIPos.x, AIPos.y + 0.05f, AIPos.z);
		GL.Vertex3(AIPos.x, AIPos.y - 0.05f, AIPos.z);
		GL.Vertex3(targetPos.x, targetPos.y + 0.05f, targetPos.z);
		GL.Vertex3(targetPos.x, targetPos.y - 0.05f, targetPos.z);
	}

	/// <summary>
	/// Produces a cube 0.2 units wide centered on targetPos, made of six quads around the eight
	/// corners below.
	/// </summary>
	private void DrawCube(Vector3 targetPos, Color color)
	{
		//The eight vertices of the cube
		Vector3 p0 = new Vector3(targetPos.x - 0.1f, targetPos.y - 0.1f, targetPos.z - 0.1f);
		Vector3 p1 = new Vector3(targetPos.x + 0.1f, targetPos.y - 0.1f, targetPos.z - 0.1f);
		Vector3 p2 = new Vector3(targetPos.x + 0.1f, targetPos.y + 0.1f, targetPos.z - 0.1f);
		Vector3 p3 = new Vector3(targetPos.x - 0.1f, targetPos.y + 0.1f, targetPos.z - 0.1f);

		Vector3 p4 = new Vector3(targetPos.x - 0.1f, targetPos.y - 0.1f, targetPos.z + 0.1f);
		Vector3 p5 = new Vector3(targetPos.x + 0.1f, targetPos.y - 0.1f, targetPos.z + 0.1f);
		Vector3 p6 = new Vector3(targetPos.x + 0.1f, targetPos.y + 0.1f, targetPos.z + 0.1f);
		Vector3 p7 = new Vector3(targetPos.x - 0.1f, targetPos.y + 0.1f, targetPos.z + 0.1f);

		//front face
		DrawQuad(p0, p1, p2, p3, color);
		//right face
		DrawQuad(p1, p5, p6, p2, color);
		//back face
		DrawQuad(p5, p6, p7, p4, color);
		//left face
		DrawQuad(p4, p0, p3, p7, color);
		//up face
		DrawQuad(p3, p2, p6, p7, color);
		//down face
		DrawQuad(p4, p5, p1, p0, color);
	}

	private void DrawQuad(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, Color color)
	{
		GL.Color(color);
		GL.Vertex3(p0.x, p0.y, p0.z);
		GL.Vertex3(p1.x, p1.y, p1.z);
		GL.Vertex3(p2.x, p2.y, p2.z);
		GL.Vertex3(p3.x, p3.y, p3.z);
	}

	private void DrawPath(Base_Sense_AI ai)
	{
		NavMeshPath path;
		if (ai.myNavMeshAgent != null)
		{
			path = ai.myNavMeshAgent.path; 
		}
		else
		{ 
			return;
		}

		// A path with n corners yields n-1 segments, so a path with zero or one corner draws
		// nothing.
		for (int i = 0; i < path.corners.Length - 1; i++)
		{
			DrawLine(path.corners[i], path.corners[i + 1], Color.cyan);
		}
	}
	#endregion

	#region Tool Funcs
	/// <summary>
	/// Each lookup returns the first matching object found, or null when none exists.
	/// </summary>
	private void InitTools()
    {
		spyglass = FindObjectOfType<Wayglass>();
		slingshot = FindObjectOfType<Slingshot>();
	}
	#endregion
}
