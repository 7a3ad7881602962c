/*
 * Eases the menu camera toward one of several preset transforms every frame. The public setView
 * methods only change the target. The settings view also hides a desk object after a delay, and
 * setViewMain shows it again.
 */
using UnityEngine;
using System.Collections;

public class menuCamTransform : MonoBehaviour {

/// <summary>
/// Index 0 is the start view and indices 1 to 5 belong to the setView methods, so at least six
/// entries are needed.
/// </summary>
public Transform[] camPositionViews;
public float transitionSpeed;

Transform currentView;

public GameObject deskToHide;

void Start(){

    currentView = camPositionViews[0];
	
}

void LateUpdate(){
	// A factor of deltaTime*transitionSpeed closes a fraction of the remaining gap each frame. For
	// example, speed 3 at 60 fps covers 5% per frame, so the camera slows as it nears the target.
	transform.position = Vector3.Lerp(transform.position, currentView.position, Time.deltaTime * transitionSpeed);
	transform.rotation = Quaternion.Slerp(transform.rotation, currentView.rotation, Time.deltaTime * transitionSpeed);
	}

public void setViewMain(){
	currentView = camPositionViews[1];

    // should only be hiding at first launch
    if (deskToHide != null){
        deskToHide.SetActive(true);
    }

}
public void setViewsSettings(){
	currentView = camPositionViews[2];

    StartCoroutine(hideDeskForRendering());

}
public void setViewsCampaign(){
	currentView = camPositionViews[3];

}
public void setViewsExtras(){
	currentView = camPositionViews[4];

}

public void setViewsGallery(){
    currentView = camPositionViews[5];

}



    // this will hide the desk during the rendertexture time
    IEnumerator hideDeskForRendering(){

        yield return new WaitForSeconds(1.5f);

        if (deskToHide != null){
            deskToHide.SetActive(false);
        }

        yield return null;

    }



}
