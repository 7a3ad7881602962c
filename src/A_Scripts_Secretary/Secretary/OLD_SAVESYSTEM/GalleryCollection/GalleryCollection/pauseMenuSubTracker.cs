/*
 * Shows one preset group of pause-menu entries for slot index 1 to 4, after hiding every entry;
 * any other index hides them all.
 */
using UnityEngine;

public class pauseMenuSubTracker : MonoBehaviour {

public GameObject[] allPauseSubSlots;

/// <summary>
/// Each branch turns everything off and then turns on only its listed slots; for example, slotIndex
/// 3 leaves slots 0, 2, 5 and 6 visible. Index 4 reaches slot 7, so every branch works only with at
/// least eight entries.
/// </summary>
public void updatePauseSubMenu(int slotIndex){

    if (slotIndex == 1){
       
        // Hiding everything first means no entry from a previously shown group stays visible.
        foreach (GameObject slot in allPauseSubSlots){
        slot.SetActive(false);     }

        // resume
        allPauseSubSlots[1].SetActive(true);

        // settings
        allPauseSubSlots[2].SetActive(true);

       // extras
        allPauseSubSlots[4].SetActive(true);

         // version number collection default button
        allPauseSubSlots[6].SetActive(true);




    }else if (slotIndex == 2){
          
        foreach (GameObject slot in allPauseSubSlots){
        slot.SetActive(false);     }

        // checkpoint
        allPauseSubSlots[0].SetActive(true);

        // new game 
         allPauseSubSlots[3].SetActive(true); 

          // extras
        allPauseSubSlots[4].SetActive(true);

         // version number collection default button
        allPauseSubSlots[6].SetActive(true);




    }else if ( slotIndex == 3){

        foreach (GameObject slot in allPauseSubSlots){
        slot.SetActive(false);     }

        // checkpoint
        allPauseSubSlots[0].SetActive(true);

        // settings
        allPauseSubSlots[2].SetActive(true);

        // exit to main menu
        allPauseSubSlots[5].SetActive(true);

         // version number collection default button
        allPauseSubSlots[6].SetActive(true);



    }else if ( slotIndex == 4){

           foreach (GameObject slot in allPauseSubSlots){
        slot.SetActive(false);     }

        // checkpoint
        allPauseSubSlots[0].SetActive(true);

        // settings
        allPauseSubSlots[2].SetActive(true);

         // extras
        allPauseSubSlots[4].SetActive(true);

       // send feedback
        allPauseSubSlots[7].SetActive(true);

    }else {

         foreach (GameObject slot in allPauseSubSlots){
        slot.SetActive(false);     }


    }

}


}
