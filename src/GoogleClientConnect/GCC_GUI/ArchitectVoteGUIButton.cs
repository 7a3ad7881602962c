/*
 * Button handler that can submit a GCC vote and an architect task from a single click.
 */
using UnityEngine;
using UnityEngine.UI;
using GCC;
using ARCHITECT;

namespace ARCHITECT
{
    public class ArchitectVoteGUIButton : MonoBehaviour
    {
        //! Public Members
        public string GCC_VOTE_SENTINEL;
        public string ARCHITECT_TASK_SENTINEL;
        public int unique;
        public int task_value;

        public void SubmitArchitectTaskAndGCCVote()
        {
            // An empty sentinel skips its submission, so one button may send either or both; the
            // task carries its sentinel together with unique and task_value.
            if(GCC_VOTE_SENTINEL != "")
            {
                GCC.Singleton<MessagingAPI>.instance.SubmitVote(GCC_VOTE_SENTINEL);
            }

            if(ARCHITECT_TASK_SENTINEL != "")
            {
                ARCHITECT.ArchitectTask theTask = new ARCHITECT.ArchitectTask(ARCHITECT_TASK_SENTINEL, unique, task_value);
                ArchitectsAPI.instance.SubmitArchitectTask(theTask);
            }
        }
        
        //! Update
        void Update()
        {

        }
    }

}
