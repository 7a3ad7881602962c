/// <summary>
/// When activated, sets every enemy to investigating with this node as its target, so their next
/// turns path toward it.
/// </summary>
public class ActivatablePantryMakeNoise : Activatable
{
    public PantryGameManager gameManager;
    public PantryNode myNode;

    protected override void VirtualActivate()
    {
        if(gameManager != null)
        {
            for (int i = 0; i < gameManager.enemies.Count; i++)
            {
                gameManager.enemies[i].behavior = PantryGameManager.EnemyUnit.EnemyBehavior.Investigating;
                gameManager.enemies[i].targetNode = myNode;
            }
        }
    }
}
