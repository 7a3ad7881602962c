using UnityEngine;

// A shared reference to one AI: the AI registers itself while enabled, so scene objects and prefabs can reach it.
[CreateAssetMenu(fileName = "AIContainer", menuName = "AI/Base AI Container")]
public class Base_AIContainer : ScriptableObject
{
    public Base_AI ai;

    public void Register(Base_AI newAI)
    {
        ai = newAI;
    }

    public void Unregister(Base_AI oldAI)
    {
        if (ai == oldAI)
        {
            ai = null;
        }
    }
}
