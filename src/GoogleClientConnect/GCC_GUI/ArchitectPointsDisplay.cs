/*
 * Shows a welcome line, with the Steam persona name when Steam is initialised, and the architect
 * point total; it refreshes at Start and on each architectPointsUpdated while enabled.
 */
using GCC;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace ARCHITECT
{
    public class ArchitectPointsDisplay : MonoBehaviour
    {
        //! Public Members
        public Text welcomeText;
        public Text welcomeEllipsis;
        public float ellipsisWidth;
        public Text architectPointsText;

        //! Delegate Functions
        void OnEnable()
        {
            ArchitectsManager.architectPointsUpdated += ArchitectsManager_architectPointsUpdated;
        }

        void OnDisable()
        {
            ArchitectsManager.architectPointsUpdated -= ArchitectsManager_architectPointsUpdated;
        }

        /// <summary>
        /// The passed value is ignored; UpdateDisplay reads the total from
        /// ArchitectsManager.instance.
        /// </summary>
        void ArchitectsManager_architectPointsUpdated(int architectPoints)
        {
            StartCoroutine(UpdateDisplay());
        }

        //! Initialization
        void Start()
        {
            StartCoroutine(UpdateDisplay());
        }

        //! Utility Functions
        IEnumerator UpdateDisplay()
        {
            welcomeText.text = "Welcome" + (SteamManager.Initialized ? " " + Steamworks.SteamFriends.GetPersonaName() : "");
            // N0 adds group separators and no decimals, so 12345 shows as 12,345 under an English
            // culture.
            architectPointsText.text = "Architect Points: " + ArchitectsManager.instance.architectPoints.ToString("N0");

            // Waiting lets the text's rect width reflect the new string before it is compared with
            // ellipsisWidth.
            yield return new WaitForEndOfFrame();
            welcomeEllipsis.gameObject.SetActive(welcomeText.rectTransform.rect.width > ellipsisWidth);
        }
    }
}
