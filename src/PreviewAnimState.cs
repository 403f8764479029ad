/*
 * Plays an animation sequence on a character as a preview. SetParams copies the given sequence
 * and, for a nonzero tag, replaces the copy's elements with that tag's sequence parsed from an XML
 * file. It then stops the current activity and marks the character as in an object. Finally it
 * places the character on the target when an object is given and starts LaunchSequence.
 */
using UnityEngine;
using System;


/// <summary>
/// Preview anim state.
/// </summary>
public class PreviewAnimState : ActivityAnimState
 {
	#region public static function		
	#endregion	
	
	#region public fields
	#endregion
	
	#region private static functions	
	#endregion		
	
	#region private fields
	#endregion		
	#region public function

		public PreviewAnimState()
	{
	
	}
	#endregion		
	
	public override int GetStateType() { return 4;}
	
	#region IAnimationState implementation 
	public override void SetParams(params object[] parameters)
	{
		if(PerfectMan == null)
		{
			throw new Exception("Character or endFunction null in CharacterUseBigObject");
		}

		// Parameters: 0 is the object, 1 is the animation model, 2 is the sequence, which is
		// copied so clearing it leaves the model's own list intact, and 3 is the tag.
		if(parameters.Length>0)
		{
			m_elemToUse =  parameters[0] as EditableObject;
			m_pmAnimInformation = parameters[1] as AnimationModel;
			m_currentSequence = (parameters[2] as AnimationModel.AnimSequence).getCopy();
			int tag = (int)parameters[3];
			if(tag!=0)
			{
				m_currentSequence.list.Clear();
				string pathFile = Application.dataPath +"/../05_ResourcesServer/meta/android/Anim_pm.xml";
				XMLParser parser = new XMLParser();
				WWW doc = new WWW ("file:///" + pathFile);
				
				// The file load is polled until done, so the whole text is available before
				// parsing.
				while(!doc.isDone)
				{
				}
				XMLNode main = parser.Parse(doc.text);
				AnimationModel m_AnimModel = new AnimationModel(main);
				AnimationModel.AnimSequence tempSeq = m_AnimModel.getSequenceForTag(tag);
				
				// If the tag has no sequence in the file, the copied sequence stays empty.
				if(tempSeq!=null)
				{
					foreach(AnimationModel.AnimElem elem in tempSeq.list)
					{
						m_currentSequence.list.Add(elem);
					}
				}
			}
		}
		PerfectMan.activityController.StopActivity(WSConst.ActivityBreakType.ACTIVITY_BREAK_CLASSIC);
		m_timer = 0;
		
		m_initilized = true;
		
		// Compatibilité avec le reste du code (notamment avec le code de Operation !)
		PerfectMan.activityController.MustBeInObject = true;
		
		GetTarget();
		
		if(m_elemToUse != null) {
			PerfectMan.SetWorldPositionOnQuarter(m_target);
		}

       
		StartCoroutine(LaunchSequence());
	}
	#endregion
}
