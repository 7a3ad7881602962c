/*
 * Gives one renderer its own moss direction and coverage through a MaterialPropertyBlock, so it
 * needs no separate material. Values are applied on Start and on inspector edits, and the
 * direction is drawn as a green gizmo when selected.
 */
using UnityEngine;

public class MossDirection : MonoBehaviour
{
    public Vector3 direction = Vector3.up;

    [Range(-1f,1f)]public float coverageModifier;

    private const string v_mossDirection = "_MossAngle";
    [HideInInspector]public Renderer myRenderer;
    public MaterialPropertyBlock myBlock;

    public void OnValidate()
    {
        if(myRenderer ==null)
        {
            myRenderer = GetComponent<Renderer>();
        }
        if(myBlock == null)
        {
            myBlock = new MaterialPropertyBlock();
        }
        if(myRenderer != null && myBlock != null)
        {
            // w carries the negated coverage, so a coverageModifier of 0.3 is sent as -0.3.
            myBlock.SetVector(v_mossDirection, new Vector4(direction.x, direction.y, direction.z, -coverageModifier));
            myRenderer.SetPropertyBlock(myBlock);
        }
    }
    private void Start()
    {
        OnValidate();
    }
    public void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawSphere(transform.position + direction * 3, 0.1f);
        Gizmos.DrawRay(transform.position, direction * 3);
    }
}
