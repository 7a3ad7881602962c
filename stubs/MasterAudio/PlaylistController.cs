// Stand-in for Master Audio's PlaylistController: keeps the current playlist's name, its song index and whether it plays; nothing is heard.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class PlaylistController : MonoBehaviour
    {
        internal string m_PlaylistName;
        internal int m_SongIndex;
        internal bool m_Playing;

        // Without playFirstClip the song under way goes on; the new playlist's songs follow it.
        public void ChangePlaylist(string playlistName, bool playFirstClip)
        {
            m_PlaylistName = playlistName;
            if (!playFirstClip) return;
            m_SongIndex = 0;
            m_Playing = true;
        }

        internal void Restart()
        {
            if (m_PlaylistName == null) return;
            m_SongIndex = 0;
            m_Playing = true;
        }
    }
}
