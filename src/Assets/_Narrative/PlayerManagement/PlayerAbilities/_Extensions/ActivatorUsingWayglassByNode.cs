/// <summary>
/// Passes the interaction to the base class only when no allies are required, no node is set, or
/// enough allies stand on the node.
/// </summary>
public class ActivatorUsingWayglassByNode : ActivateActivatableUsingSpyglass
{
    public int alliesRequired;
    public PantryNode myNode;
    protected override void Interacted_Generic(UnityEngine.GameObject callerObject, bool secondaryInteract)
    {
        if(alliesRequired < 1 || myNode == null || myNode.alliesPresent.Count >= alliesRequired)
        {
            base.Interacted_Generic(callerObject, secondaryInteract);
        }
    }
}
