/*
 * Counts refugees delivered through the dumbwaiter by listening to the static
 * RefugeeToDumbwaiter.refugeeSaved event while enabled. It unlocks one achievement on the first
 * rescue and another on the third, and it persists the count through the Saveable save and load
 * calls so progress carries across sessions.
 */
using CMSimpleJSON;

public class CatacombsSavedRefugeesAchievementTracker : Saveable {

    private int refugeesRescued;

    private void OnEnable() {
        RefugeeToDumbwaiter.refugeeSaved += new RefugeeToDumbwaiter.RefugeeSaved( RefugeeToDumbwaiter_refugeeSaved );
    }

    private void OnDisable() {
        RefugeeToDumbwaiter.refugeeSaved -= new RefugeeToDumbwaiter.RefugeeSaved( RefugeeToDumbwaiter_refugeeSaved );
    }

    private void RefugeeToDumbwaiter_refugeeSaved( Refugee_AI savedAI ) {
        refugeesRescued++;
        // Equality checks fire each achievement only on the exact count that reaches it, so a
        // count loaded as 2 still unlocks the second one on the next rescue.
        if ( refugeesRescued == 1 ) {
            Singleton<AchievementManager>.instance.SetAchievementStatus( Achievement.Type.Come_With_Me, true );
        }

        if ( refugeesRescued == 3 ) {
            Singleton<AchievementManager>.instance.SetAchievementStatus( Achievement.Type.Redwall_Ranger, true );
        }
    }

    public override JSONClass SaveMe() {
        JSONClass jsonClass = base.SaveMe();
        try {
            jsonClass[ "refugeesRescued" ] = refugeesRescued.ToString();
        } catch ( System.Exception e ) {
            throw e;
        }
        return jsonClass;
    }

    public override void LoadMe( JSONNode loadedData ) {
        base.LoadMe( loadedData );
        try {
            int tempInt = 0;
            if ( int.TryParse( loadedData[ "refugeesRescued" ].Value, out tempInt ) ) {
                refugeesRescued = tempInt;
            } else {
                refugeesRescued = 0;
            }
        } catch ( System.Exception e ) {
            throw e;
        }
    }
}
