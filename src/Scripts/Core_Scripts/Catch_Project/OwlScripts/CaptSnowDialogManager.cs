using UnityEngine;

// Runs Capt. Snow's owl transport scenes: drops the mouse at the current transport's destination and closes the transition when its timeline ends.
public class CaptSnowDialogManager : MonoBehaviour
{
    public Owl_AI captSnow;

    // The transport the owl started last (Owl_AI moves its index on after activating it).
    OwlTransportActivatable CurrentTransport()
    {
        int index = captSnow.currentActivatableIndex - 1;
        if (index < 0 || index >= captSnow.owlTransportActivatables.Count)
        {
            return null;
        }
        return captSnow.owlTransportActivatables[index] as OwlTransportActivatable;
    }

    public void DeliverMouse(float yRot)
    {
        OwlTransportActivatable transport = CurrentTransport();
        if (transport != null && Singleton<PlayerManager>.instance_Initialised && Singleton<PlayerManager>.instance.validPlayer)
        {
            Transform player = Singleton<PlayerManager>.instance.player.transform;
            player.position = transport.GetDestinationLocation();
            player.rotation = Quaternion.Euler(0f, yRot, 0f);

            captSnow.transform.position = player.position + Vector3.up * 2f;
            captSnow.NewDefaultEntryExit(transport.newDefaultEntryPoint, transport.newDefaultExitPoint);
        }
    }

    public void EndTransition()
    {
        OwlTransportActivatable transport = CurrentTransport();
        if (transport != null)
        {
            transport.Deactivate();
        }
    }
}
