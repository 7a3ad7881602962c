using System;
using DarkTonic.MasterAudio;
using UnityEngine;

[Serializable]
public class ChangePlaylistBinOnActivate : Activatable
{
	public String playlistBinToSet;
	
	//if false, will set the playlist, but not actually change the clip playing until the next song
	public bool startPlaylistBinOnChange ;

	public PlaylistController myPlaylistController ;
	
	/// <summary>
	/// myPlaylistController must be assigned before this activates; the name and flag are passed on
	/// unchanged.
	/// </summary>
	protected override void VirtualActivate()
	{
		myPlaylistController.ChangePlaylist(playlistBinToSet, startPlaylistBinOnChange);
	}
}
