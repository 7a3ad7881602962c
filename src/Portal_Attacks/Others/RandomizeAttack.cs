/*
 * Sets a named animator integer to a random value when a sub-state machine is entered and, if
 * enabled, clears it on exit.
 */
using UnityEngine;

public class RandomizeAttack : StateMachineBehaviour
{
   public string integerVariableName;
   public bool reRandomize;

   public string triggerName;
   
   public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
   {
      if (animator.GetInteger(integerVariableName) < 0)
      {
         // Integer Random.Range excludes its upper bound, so the value is 0, 1 or 2.
         animator.SetInteger(integerVariableName, Random.Range(0, 3));
      }
   }

   public override void OnStateMachineExit(Animator animator, int stateMachinePathHash)
   {
      if (reRandomize)
      {
         // -1 makes the next entry pick a fresh value.
         animator.SetInteger(integerVariableName, -1);
         animator.SetTrigger(triggerName);
      }
   }
}
