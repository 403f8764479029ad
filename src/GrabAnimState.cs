/// <summary>
/// Grab animation state. It ignores the caller's parameters and gives the base a start tag of -1
/// and two callbacks. These callbacks pick looping and ending sequence tags from GDModel and switch
/// to the sick variants according to the character's panic and sick flags.
/// </summary>
public class GrabAnimState : AnimState
{
    public GrabAnimState()
    {
    }

    public override int GetStateType()
    {
        return (int)CharacterConstants.ANIMATION_STATES.GRAB;
    }
    
    public override void SetParams(params object[] parameters)
    {
        DelegateStartSequence loopSequenceDelegate = OnGrabLoopTag;
        DelegateAnimStateEnd endSequenceDelegate = OnGrabEndTag;

        // Index 1 stays null, and the start tag of -1 leaves the choice of every sequence to the
        // two delegates.
        parameters = new object[] { -1, null, loopSequenceDelegate, endSequenceDelegate };
        
        base.SetParams(parameters);
    }
    
    /// <summary>
    /// Ignores both arguments, so the same loop tag is returned for preloading and for each repeat.
    /// The sick loop is used only when its tag is non-negative.
    /// </summary>
    private int OnGrabLoopTag(int lastAnimTag, bool isPreloading) 
    {
        if (_perfectMan.isGrabPanic && GDModel.instance.animGrabLoopSick_Tag >= 0) // Sick animation.
        {
            return GDModel.instance.animGrabLoopSick_Tag;
        }
        else // Normal animation.
        {
            return GDModel.instance.animGrabLoop_Tag;
        }
    }
    
    private int OnGrabEndTag(bool isEnding, bool isPreloading) 
    {
        if (isPreloading) // Preloading end sequence
        {
            if (_perfectMan.isGrabSick) // Sick animation.
            {
                return GDModel.instance.animGrabEndSick_Tag;
            }
            else // Normal animation.
            {
                return GDModel.instance.animGrabEnd_Tag;
            }
        }
        else // Starting end sequence
        {
            // On the final call it notifies the character and returns -1, so no further sequence
            // is played.
            if (isEnding) // Ending the animation
            {
                _perfectMan.OnGrabAnimEnd();
                return -1;
            }
            else // Continuing animation
            {
                if (_perfectMan.isGrabSick) // Sick animation.
                {
                    return GDModel.instance.animGrabEndSick_Tag;
                }
                else // Normal animation.
                {
                    return GDModel.instance.animGrabEnd_Tag;
                }
            }
        }
    }
}
