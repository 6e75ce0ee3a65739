/*
 * Starts a Stage scene once per Enable, leaving a scene already in Play untouched. Play then
 * returns true only while the scene's State is Resolved or Stop, and returns true at once when no
 * scene is set.
 */
using UnityEngine;
using Stage;

namespace Logic
{
	[AddComponentMenu("")]
	[Inspector.AdvancedInspector]
	[Inspector.Descriptor(Name = "Play Scene")]
	public class PlaySceneAction : LogicAction
	{
		[SerializeField][Inspector.Inspect]
		Stage.Stage scene;
		

		bool playing;
		
		public override void Enable()
		{
			playing = false;
		}
		
		public override bool Play()
		{
			if(scene == null)
			{
				return true;
			}
			
			if(!playing)
			{
				if(scene.State != SceneState.Play)
				{
					scene.Play();
				}
				
				playing = true;
			}
			
			return scene.State == SceneState.Resolved || scene.State == SceneState.Stop;
		}
	}
}
