/*
 * Copies the nodes of one or more source paths, each a MegaShape, CinemachineSmoothPath or
 * CinemachinePath, into a single destination path of any of those three types. Sources are joined
 * in list order. Convert resets a shared node counter and then dispatches on the destination type
 * to a builder, which asks a per-source getter for each source's nodes and appends them. Because
 * the getters share currentNode, together they walk one global node index across all sources and
 * keep only the nodes inside a window trimmed by beginNode at the start and nodeFromEnd at the
 * end. Every position and handle is moved from its source's local space through world space into
 * the destination's local space.
 */
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;
using UnityEngine.Serialization;

public class MegashapeDollyTrackConverter : MonoBehaviour
{
   /// <summary>
   /// OnValidate keeps only MegaShape, CinemachineSmoothPath and CinemachinePath entries here, and
   /// their order is the order their nodes appear in the destination.
   /// </summary>
   public List<MonoBehaviour> sourceLines;

   [FormerlySerializedAs("destinationPathOriginal")]
   public MonoBehaviour destinationPath;
   
   /// <summary>
   /// Running global node index across all sources during one Convert; each getter advances it once
   /// for every node it examines, whether that node is emitted or skipped.
   /// </summary>
   private int currentNode;
   /// <summary>
   /// Global index of the final node across all sources, equal to the total count minus one, set at
   /// the start of Convert.
   /// </summary>
   private int lastNode;
   
   /// <summary>
   /// A cubic Bezier's derivative at an endpoint is three times its handle vector, so dividing a
   /// sampled tangent by 3 turns it into a handle offset.
   /// </summary>
   private const float tangentScaler = 3f;
   
   /// <summary>
   /// Number of leading global nodes to skip.
   /// </summary>
   [SerializeField,HideInInspector]
   private int beginNode;

   /// <summary>
   /// Number of trailing global nodes to drop; 0 keeps everything through lastNode.
   /// </summary>
   [SerializeField,HideInInspector]
   private int nodeFromEnd;
   
   
   private void OnValidate()
   {
      
      if(sourceLines != null)
      {
         // Walks backwards so RemoveAt does not shift entries not yet visited; null entries also
         // fail all three type tests and are removed.
         for (int index = sourceLines.Count - 1; index >= 0; index--)
         {
            if ((sourceLines[index] is not MegaShape) && (sourceLines[index] is not CinemachineSmoothPath) && (sourceLines[index] is not CinemachinePath))
            {
               sourceLines.RemoveAt(index);
            }
         }
      }

      // Clears a component of any other type, so Convert only ever sees one of the three handled
      // types or null.
      if(destinationPath is not MegaShape && destinationPath is not CinemachineSmoothPath && destinationPath is not CinemachinePath)
      {
         destinationPath = null;
      }
      
   }

   [ContextMenu("Convert Line Data")]
   public void Convert()
   {
      // This runs before any InverseTransformPoint call below, so destination-local coordinates
      // are computed against a unit local scale; it also requires destinationPath to be assigned.
      destinationPath.transform.localScale = Vector3.one;
      
      // Reset on every run because the getters leave the counter wherever the last one stopped.
      currentNode = 0;
      // Example: sources with 4 and 3 nodes give lastNode 6; with beginNode 1 and nodeFromEnd 2
      // the getters emit global nodes 1 to 4, three from the first source and one from the second.
      lastNode = GetLength() - 1;
      
      switch (destinationPath)
      {
         case CinemachineSmoothPath smoothPathDestination:
         {
            ConvertToSmoothPath(smoothPathDestination);
            break;
         }
         case CinemachinePath pathDestination:
         {
            ConvertToPath(pathDestination);
            break;
         }
         case MegaShape megaShapeDestination:
         {
            ConvertToMegaShape(megaShapeDestination);
            break;
         }
      }
   }

   private void ConvertToSmoothPath(CinemachineSmoothPath smoothPathDestination)
   {
      // Starts empty, then grows once per source by allocating a combined array and copying the
      // old and the new waypoints into it, so sources appear in list order.
      smoothPathDestination.m_Waypoints = new CinemachineSmoothPath.Waypoint[0];
      for (int index = 0; index < sourceLines.Count; index++)
      {
         CinemachineSmoothPath.Waypoint[] newSmoothPath;
         switch (sourceLines[index])
         {
            case CinemachineSmoothPath smoothPath:
               newSmoothPath = GetSmoothPathWaypoints(smoothPath);
               break;
            case CinemachinePath path:
               newSmoothPath = GetSmoothPathWaypoints(path);
               break;
            case MegaShape megaShape:
               newSmoothPath = GetSmoothPathWaypoints(megaShape);
               break;
            default:
               // Unhandled entries contribute nothing and do not advance currentNode.
               newSmoothPath = new CinemachineSmoothPath.Waypoint[0];
               break;
         }
         
         CinemachineSmoothPath.Waypoint[] waypoints = new CinemachineSmoothPath.Waypoint[smoothPathDestination.m_Waypoints.Length + newSmoothPath.Length];
         smoothPathDestination.m_Waypoints.CopyTo(waypoints, 0);
         newSmoothPath.CopyTo(waypoints, smoothPathDestination.m_Waypoints.Length);
         smoothPathDestination.m_Waypoints = waypoints;
      }
   }

   private void ConvertToPath(CinemachinePath pathDestination)
   {
      // Uses the same accumulate-by-copy scheme as the smooth-path builder, but these waypoints
      // also carry tangents.
      pathDestination.m_Waypoints = new CinemachinePath.Waypoint[0];
      for (int index = 0; index < sourceLines.Count; index++)
      {
         CinemachinePath.Waypoint[] newPath;
         switch (sourceLines[index])
         {
            case CinemachineSmoothPath smoothPath:
               newPath = GetPathWaypoints(smoothPath);
               break;
            case CinemachinePath path:
               newPath = GetPathWaypoints(path);
               break;
            case MegaShape megaShape:
               newPath = GetPathWaypoints(megaShape);
               break;
            default:
               newPath = new CinemachinePath.Waypoint[0];
               break;
         }
         
         CinemachinePath.Waypoint[] waypoints = new CinemachinePath.Waypoint[pathDestination.m_Waypoints.Length + newPath.Length];
         pathDestination.m_Waypoints.CopyTo(waypoints, 0);
         newPath.CopyTo(waypoints, pathDestination.m_Waypoints.Length);
         pathDestination.m_Waypoints = waypoints;
      }
   }
   
   private void ConvertToMegaShape(MegaShape pathDestination)
   {
      // Replaces only the knots of the first spline; any other splines on the destination keep
      // their knots.
      pathDestination.splines[0].knots = new List<MegaKnot>();
      for (int index = 0; index < sourceLines.Count; index++)
      {
         switch (sourceLines[index])
         {
            case CinemachineSmoothPath smoothPath:
               pathDestination.splines[0].knots.AddRange(GetMegaKnots(smoothPath));
               break;
            case CinemachinePath path:
               pathDestination.splines[0].knots.AddRange(GetMegaKnots(path));
               break;
            case MegaShape megaShape:
               pathDestination.splines[0].knots.AddRange(GetMegaKnots(megaShape));
               break;
         }
      }
      
      // Called once, after the knots from all sources have been appended.
      pathDestination.ReCalcLength();
   }

   private CinemachineSmoothPath.Waypoint[] GetSmoothPathWaypoints(CinemachineSmoothPath smoothPath)
   {
      List<Vector3> newList = new List<Vector3>();
      
      for(int index = 0; index < smoothPath.m_Waypoints.Length; index++)
      {
         // Past the end of the window this breaks without advancing currentNode, so every later
         // source also stops at its first node and contributes nothing.
         if (currentNode > lastNode - nodeFromEnd)
         {
            break;
         }
         // Nodes before beginNode are counted but not emitted.
         if (currentNode >= beginNode)
         {
            // Source-local to world, then world to destination-local, so the node keeps its world
            // position in the destination.
            Vector3 point = smoothPath.transform.TransformPoint(smoothPath.m_Waypoints[index].position);
            point = destinationPath.transform.InverseTransformPoint(point);
            newList.Add(point);
         }
         currentNode++;
      }
      
      // Only position is set; roll stays at its default.
      CinemachineSmoothPath.Waypoint[] newWaypoints = new CinemachineSmoothPath.Waypoint[newList.Count];
      for (int index = 0; index < newList.Count; index++)
      {
         newWaypoints[index] = new CinemachineSmoothPath.Waypoint
         {
            position = newList[index]
         };
      }

      return newWaypoints;
   }
   
   /// <summary>
   /// Source tangents are dropped, since a smooth path derives its own tangents from the positions.
   /// </summary>
   private CinemachineSmoothPath.Waypoint[] GetSmoothPathWaypoints(CinemachinePath path)
   {
      List<Vector3> newList = new List<Vector3>();
      
      for(int index = 0; index < path.m_Waypoints.Length; index++)
      {
         if (currentNode > lastNode - nodeFromEnd)
         {
            break;
         }
         if (currentNode >= beginNode)
         {
            Vector3 point = path.transform.TransformPoint(path.m_Waypoints[index].position);
            point = destinationPath.transform.InverseTransformPoint(point);
            newList.Add(point);
         }
         currentNode++;
      }
      
      CinemachineSmoothPath.Waypoint[] newWaypoints = new CinemachineSmoothPath.Waypoint[newList.Count];
      for (int index = 0; index < newList.Count; index++)
      {
         newWaypoints[index] = new CinemachineSmoothPath.Waypoint
         {
            position = newList[index]
         };
      }

      return newWaypoints;
   }
   
   /// <summary>
   /// Uses the knot position p only; the invec and outvec handles are dropped.
   /// </summary>
   private CinemachineSmoothPath.Waypoint[] GetSmoothPathWaypoints(MegaShape megaShape)
   {
      List<Vector3> newList = new List<Vector3>();
      
      for(int index = 0; index < megaShape.splines[0].knots.Count; index++)
      {
         if (currentNode > lastNode - nodeFromEnd)
         {
            break;
         }
         if (currentNode >= beginNode)
         {
            Vector3 point = megaShape.transform.TransformPoint(megaShape.splines[0].knots[index].p);
            point = destinationPath.transform.InverseTransformPoint(point);
            newList.Add(point);
         }
         currentNode++;
      }
      
      CinemachineSmoothPath.Waypoint[] newWaypoints = new CinemachineSmoothPath.Waypoint[newList.Count];
      for (int index = 0; index < newList.Count; index++)
      {
         newWaypoints[index] = new CinemachineSmoothPath.Waypoint
         {
            position = newList[index]
         };
      }

      return newWaypoints;
   }
   
   private CinemachinePath.Waypoint[] GetPathWaypoints(CinemachineSmoothPath smoothPath)
   {
      List<Vector3> newListPoints = new List<Vector3>();
      List<Vector3> newListTangents = new List<Vector3>();
      
      for(int index = 0; index < smoothPath.m_Waypoints.Length; index++)
      {
         if (currentNode > lastNode - nodeFromEnd)
         {
            break;
         }
         if (currentNode >= beginNode)
         {
            Vector3 point = smoothPath.transform.TransformPoint(smoothPath.m_Waypoints[index].position);
            point = destinationPath.transform.InverseTransformPoint(point);
            newListPoints.Add(point);
            
            // In path units a waypoint's index is its position along the path, so this samples the
            // tangent at that waypoint. The result is already a world direction, so only the
            // destination's inverse transform is applied.
            Vector3 tangent = smoothPath.EvaluateTangentAtUnit(index, CinemachinePathBase.PositionUnits.PathUnits) / tangentScaler;
            tangent = destinationPath.transform.InverseTransformDirection(tangent);
            newListTangents.Add(tangent);
         }
         currentNode++;
      }
      
      CinemachinePath.Waypoint[] newWaypoints = new CinemachinePath.Waypoint[newListPoints.Count];
      for (int index = 0; index < newListPoints.Count; index++)
      {
         newWaypoints[index] = new CinemachinePath.Waypoint
         {
            position = newListPoints[index],
            tangent = newListTangents[index]
         };
      }

      return newWaypoints;
   }
   
   private CinemachinePath.Waypoint[] GetPathWaypoints(CinemachinePath path)
   {
      List<Vector3> newListPoints = new List<Vector3>();
      List<Vector3> newListTangents = new List<Vector3>();
      
      for(int index = 0; index < path.m_Waypoints.Length; index++)
      {
         if (currentNode > lastNode - nodeFromEnd)
         {
            break;
         }
         if (currentNode >= beginNode)
         {
            Vector3 point = path.transform.TransformPoint(path.m_Waypoints[index].position);
            point = destinationPath.transform.InverseTransformPoint(point);
            newListPoints.Add(point);

            // The waypoint tangent is in source-local space, so it goes to world and then into
            // destination space as a direction, which ignores translation.
            Vector3 tangent = path.transform.TransformDirection(path.m_Waypoints[index].tangent);
            tangent = destinationPath.transform.InverseTransformDirection(tangent);
            newListTangents.Add(tangent);
         }
         currentNode++;
      }
      
      CinemachinePath.Waypoint[] newWaypoints = new CinemachinePath.Waypoint[newListPoints.Count];
      for (int index = 0; index < newListPoints.Count; index++)
      {
         newWaypoints[index] = new CinemachinePath.Waypoint
         {
            position = newListPoints[index],
            tangent = newListTangents[index]
         };
      }

      return newWaypoints;
   }
   
   private CinemachinePath.Waypoint[] GetPathWaypoints(MegaShape megaShape)
   {
      List<Vector3> newListPoints = new List<Vector3>();
      List<Vector3> newListTangents = new List<Vector3>();
      for(int index = 0; index < megaShape.splines[0].knots.Count; index++)
      {
         if (currentNode > lastNode - nodeFromEnd)
         {
            break;
         }
         if (currentNode >= beginNode)
         {
            Vector3 point = megaShape.transform.TransformPoint(megaShape.splines[0].knots[index].p);
            point = destinationPath.transform.InverseTransformPoint(point);
            newListPoints.Add(point);

            // outvec is stored as a point, so subtracting p gives the outgoing handle offset.
            // invec is dropped, and the Cinemachine waypoint uses this one tangent for both sides.
            Vector3 tangent = megaShape.splines[0].knots[index].outvec - megaShape.splines[0].knots[index].p;
            tangent = megaShape.transform.TransformDirection(tangent);
            tangent = destinationPath.transform.InverseTransformDirection(tangent);
            newListTangents.Add(tangent);
         }
         currentNode++;
      }
      
      CinemachinePath.Waypoint[] newWaypoints = new CinemachinePath.Waypoint[newListPoints.Count];
      for (int index = 0; index < newListPoints.Count; index++)
      {
         newWaypoints[index] = new CinemachinePath.Waypoint
         {
            position = newListPoints[index],
            tangent = newListTangents[index]
         };
      }

      return newWaypoints;
   }

   private List<MegaKnot> GetMegaKnots(CinemachineSmoothPath smoothPath)
   {
      List<MegaKnot> newList = new List<MegaKnot>();
      for(int index = 0; index < smoothPath.m_Waypoints.Length; index++)
      {
         if (currentNode > lastNode - nodeFromEnd)
         {
            break;
         }
         if (currentNode >= beginNode)
         {
            MegaKnot knot = new MegaKnot();
            Vector3 point = smoothPath.transform.TransformPoint(smoothPath.m_Waypoints[index].position);
            point = destinationPath.transform.InverseTransformPoint(point);
            knot.p = point;

            Vector3 tangent = smoothPath.EvaluateTangentAtUnit(index, CinemachinePathBase.PositionUnits.PathUnits) / tangentScaler;
            tangent = destinationPath.transform.InverseTransformDirection(tangent);

            // MegaKnot handles are absolute points, so the offset is added to and subtracted from
            // p. Example: p (0,0,0) and tangent (1,0,0) give outvec (1,0,0) and invec (-1,0,0),
            // which are symmetric handles.
            knot.outvec = tangent + point;
            knot.invec = -tangent + point;

            newList.Add(knot);
         }
         currentNode++;
      }
      return newList;
   }
   
   private List<MegaKnot> GetMegaKnots(CinemachinePath path)
   {
      List<MegaKnot> newList = new List<MegaKnot>();
      for(int index = 0; index < path.m_Waypoints.Length; index++)
      {
         if (currentNode > lastNode - nodeFromEnd)
         {
            break;
         }
         if (currentNode >= beginNode)
         {
            MegaKnot knot = new MegaKnot();
            Vector3 point = path.transform.TransformPoint(path.m_Waypoints[index].position);
            point = destinationPath.transform.InverseTransformPoint(point);
            knot.p = point;

            // There is no division by tangentScaler here, because a CinemachinePath tangent is
            // already a handle offset rather than a sampled derivative.
            Vector3 tangent = path.m_Waypoints[index].tangent;
            tangent = path.transform.TransformDirection(tangent);
            tangent = destinationPath.transform.InverseTransformDirection(tangent);

            knot.outvec = point + tangent;
            knot.invec = point - tangent;

            newList.Add(knot);
         }
         currentNode++;
      }
      return newList;
   }
   
   private List<MegaKnot> GetMegaKnots(MegaShape megaShape)
   {
      List<MegaKnot> newList = new List<MegaKnot>();
      for(int index = 0; index < megaShape.splines[0].knots.Count; index++)
      {
         if (currentNode > lastNode - nodeFromEnd)
         {
            break;
         }
         if (currentNode >= beginNode)
         {
            MegaKnot knot = new MegaKnot();
            Vector3 point = megaShape.transform.TransformPoint(megaShape.splines[0].knots[index].p);
            point = destinationPath.transform.InverseTransformPoint(point);
            knot.p = point;

            // Handles are converted as points, so each knot keeps its own in and out handles,
            // including any asymmetry between them.
            Vector3 outvec = megaShape.transform.TransformPoint(megaShape.splines[0].knots[index].outvec);
            outvec = destinationPath.transform.InverseTransformPoint(outvec);
            knot.outvec = outvec;

            Vector3 invec = megaShape.transform.TransformPoint(megaShape.splines[0].knots[index].invec);
            invec = destinationPath.transform.InverseTransformPoint(invec);
            knot.invec = invec;

            newList.Add(knot);
         }
         currentNode++;
      }
      return newList;
   }

   /// <summary>
   /// Node count of one source; any other type, or null, counts as 0, matching the builders that
   /// emit nothing for it.
   /// </summary>
   private int GetPathLength(MonoBehaviour genericPath)
   {
      switch (genericPath)
      {
         case CinemachineSmoothPath smoothPath:
            return smoothPath.m_Waypoints.Length;
         case CinemachinePath path:
            return path.m_Waypoints.Length;
         case MegaShape megaShape:
            return megaShape.splines[0].knots.Count;
      }
      return 0;
   }

   /// <summary>
   /// Sum of node counts over all sources, or 0 when sourceLines is null; Convert derives lastNode
   /// from it.
   /// </summary>
   public int GetLength()
   {
      int lineLength = 0;
      if (sourceLines != null)
      {
         for (int index = 0; index < sourceLines.Count; index++)
         {
            lineLength += GetPathLength(sourceLines[index]);
         }
      }
      return lineLength;
   }
}
