/*
 * Unlocks an achievement once every step in an inspector-editable checklist is true. Steps are
 * updated by index or by name, and each update writes the flag and then re-checks the whole list.
 * On success the chosen achievement is set through AchievementManager, and it is set again on any
 * later update while all steps stay true.
 */
using System.Collections.Generic;
using UnityEngine;

public class MultiStepAchievement : MonoBehaviour {
    [System.Serializable]
    public class Step {
        public string name;
        public bool value;

        public Step() {
            this.name = "";
            this.value = false;
        }

        public Step( string name ) {
            this.name = name;
            this.value = false;
        }
    }

    public Achievement.Type achievement;
    public List<Step> mySteps;

    /// <summary>
    /// Lazily creates the list and appends an unnamed, unset step, returning its index (0 on the
    /// first call) for later UpdateStepByIndex calls.
    /// </summary>
    public int RegisterNewStep() {
        if ( mySteps == null ) {
            mySteps = new List<Step>();
        }
        mySteps.Add(new Step());
        return mySteps.Count - 1;
    }

    public void UpdateStepByName( string name, bool newValue ) {
        if ( mySteps != null && mySteps.Count > 0 ) {
            for ( int i = 0; i < mySteps.Count; i++ ) {
                // Only the first step with a matching name is updated; an unknown name changes
                // nothing and skips the check.
                if ( mySteps[ i ].name == name ) {
                    UpdateStepByIndex( i, newValue );
                    break;
                }
            }
        }
    }

    public void UpdateStepByIndex( int index, bool newValue ) {
        if ( mySteps != null && mySteps.Count > index ) {
            mySteps[ index ].value = newValue;
        }
        // Runs even when the index is past the end, so an out-of-range update still re-evaluates
        // the list.
        CheckSteps();
    }

    public void CheckSteps() {
        if ( mySteps != null && mySteps.Count > 0 ) {
            if ( achievement != Achievement.Type.none ) {
                if ( CheckSteps( mySteps ) ) {
                    Debug.Log( "MultiStepAchievement requirements met!  TRIGGERING ACHIEVEMENT: " + achievement.ToString() );
                    Singleton<AchievementManager>.instance.SetAchievementStatus( achievement, true );
                    return;
                }
            } else {
                Debug.LogWarning( "No Achievement Selected", this );
            }
        } else {
            Debug.LogWarning( "Multi-step Achievement '" + achievement + "' has not had it's steps set up sufficiently", this );
        }
    }

    /// <summary>
    /// Returns false for a null or empty list, so an unconfigured achievement never counts as
    /// complete.
    /// </summary>
    public static bool CheckSteps( List<Step> checklist ) {
        if ( checklist != null && checklist.Count > 0 ) {
            bool temp_value = true;
            foreach ( Step s in checklist ) {
                if ( !s.value ) {
                    temp_value = false;
                    break;
                }
            }
            return temp_value;
        }
        return false;
    }
}
