/// <summary>
/// When activated, advances the objective `objectiveId` in ObjectiveManager, either to the
/// configured stage or, when `objectiveStage` is negative, to the next stage; it does nothing if
/// the manager isn't initialised.
/// </summary>
public class AdvanceObjectiveStage : Activatable
{
    public int objectiveId;
    [UnityEngine.Tooltip("Use -1 to advance to the next stage")]
    public int objectiveStage = -1;

    protected override void VirtualActivate()
    {
        base.VirtualActivate();
        if (ObjectiveManager.instance_Initialised)
        {
            // Any negative value, not only -1, selects the next stage.
            if (objectiveStage > -1)
            {
                ObjectiveManager.instance.AdvanceStage(objectiveId, objectiveStage);
            }
            else
            {
                ObjectiveManager.instance.AdvanceStage(objectiveId);
            }
        }
    }
}
