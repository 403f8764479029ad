/*
 * Chooses the idle animation tag for a standing character. SetParams starts a fresh
 * special-animation wait and gives OnStandLoopTag and OnStandEndTag to the base state. The loop
 * callback picks a base tag from disaster, love, sickness or boredom, and once enough animation
 * time has built up it inserts a weighted random special tag. A tag chosen while preloading is
 * stored and returned unchanged on the next non-preloading call.
 */
using System.Collections.Generic;
using UnityEngine;

public class StandAnimState : AnimState
{
    //Special states
    int preloadTag = -1;

    bool _specialTagPlayed = false;
    float _specialTagWaitDuration = 0f;
    float _standTimer = 0f;

    int previousSpecialChoice = -1;

    public override int GetStateType() { return 0; }

    public override void SetParams(params object[] parameters)
    {
        ComputeSpecialWaitDuration();
        DelegateStartSequence tagFunction = new DelegateStartSequence(OnStandLoopTag);
        DelegateAnimStateEnd endFunction = new DelegateAnimStateEnd(OnStandEndTag);
        parameters = new object[] { -1, null, tagFunction, endFunction };

        base.SetParams(parameters);
    }


    int OnStandLoopTag(int lastAnimTag, bool isPreloading)
    {
        int requestingTag = -1;
        bool canPlaySpecialTags = true;
        int tagToReturn = GDModel.instance.animStand_Tag;

        // A tag chosen during preloading is replayed once, so the preloaded and played animations
        // match.
        if (!isPreloading && preloadTag != -1)
        {
            requestingTag = preloadTag;
            preloadTag = -1;

            return requestingTag;
        }

        if (DisasterManager.instance.isDisaster)
        {
            tagToReturn = GDModel.instance.animDisaster_Tag;
            canPlaySpecialTags = false;
        }

        if (_perfectMan.PlayerInfo.GetState(PMState.TYPE.IN_LOVE))
        {
            // Love sets its tag only on the first call, when lastAnimTag is -1, and allows special
            // tags again even during a disaster.
            if (lastAnimTag == -1)
            {
                tagToReturn = GDModel.instance.animInLove_Tag;
            }

            canPlaySpecialTags = true;

        }
        else if (_perfectMan.PlayerInfo.GetState(PMState.TYPE.SICK))
        {
            tagToReturn = GDModel.instance.animSick_Tag;
            canPlaySpecialTags = false;
        }
        else if (_perfectMan.PlayerInfo.GetState(PMState.TYPE.BORED))
        {
            tagToReturn = GDModel.instance.animBored_Tag;
            if (tagToReturn <= 0)
            {
                tagToReturn = GDModel.instance.animStand_Tag;
            }
            canPlaySpecialTags = true;
        }


        // _standTimer builds up by the last animation's duration; past the wait, one special tag
        // plays and a new wait begins. The next call only clears _specialTagPlayed, so two special
        // tags never play back to back.
        if (canPlaySpecialTags && !_specialTagPlayed)
        {
            _standTimer += _lastAnimDuration;
            if (_standTimer > _specialTagWaitDuration)
            {
                _specialTagPlayed = true;
                ComputeSpecialWaitDuration();
                requestingTag = GetRandomSpecialTag();
            }
        }
        else
        {
            _specialTagPlayed = false;
        }


        // Falls back to the state's base tag, then to the plain stand tag, when no special tag was
        // picked.
        if (requestingTag < 0)
        {
            requestingTag = tagToReturn;
        }

        if (requestingTag < 0)
        {
            requestingTag = GDModel.instance.animStand_Tag;
        }

        if (isPreloading)
        {
            preloadTag = requestingTag;
        }
        else
        {
            preloadTag = -1;
        }

        return requestingTag;
    }

    int OnStandEndTag(bool isEnding, bool isPreloading)
    {
        if (isPreloading)
            return -1;

        return -1;
    }

    void ComputeSpecialWaitDuration()
    {
        // The wait is the minimum plus a random offset bounded by the maximum, and the stand timer
        // restarts from zero.
        _specialTagWaitDuration = GDModel.instance.animStand_durationMin + UnityEngine.Random.Range(0, GDModel.instance.animStand_durationMax - GDModel.instance.animStand_durationMin + 1);
        _standTimer = 0;
    }


    //Special states
    int GetRandomSpecialTag()
    {
        // Love, then sickness, override the weighted special list.
        if (_perfectMan.PlayerInfo.GetState(PMState.TYPE.IN_LOVE))
        {
            return GDModel.instance.animInLove_Tag;
        }
        if (_perfectMan.PlayerInfo.GetState(PMState.TYPE.SICK))
        {
            return GDModel.instance.animSick_Tag;
        }

        if (GDModel.instance.animStand_SpecialTagList.Count > 0)
        {
            int nbChoices = GDModel.instance.animStand_SpecialTagList.Count;
            List<int> cumulatedChoiceWeightList = new List<int>(nbChoices);

            int lastCumulatedWeight = 0;
            for (int i = 0; i < nbChoices; i++)
            {
                int weight = GDModel.instance.animStand_SpecialWeightList[i];

                // The previous pick gets weight 0 so it is not repeated twice in a row, and any
                // failed requirement also zeroes the weight.
                if (previousSpecialChoice == i)
                {
                    previousSpecialChoice = -1;
                    weight = 0;
                }

                foreach (RequirementModel req in GDModel.instance.animStand_SpecialRequiremetList[i])
                {
                    if (!req.CheckRequirement(Main.Instance.Player, false))
                    {
                        previousSpecialChoice = -1;
                        weight = 0;
                    }
                }

                // the goal here is to store the sum of weights for the current choice and
                // all those that are above it in the list
                cumulatedChoiceWeightList.Add(lastCumulatedWeight + weight);
                lastCumulatedWeight = cumulatedChoiceWeightList[i];
            }

            // now we pick a random number between 0 and the sum of all weights
            if (cumulatedChoiceWeightList[nbChoices - 1] >= 1)
            {
                // Example: weights 2, 0, 3 give cumulative 2, 2, 5, and the decider is 1 to 5.
                // Values 1–2 pick index 0 and 3–5 pick index 2; index 1 is never found first.
                float randDecider = UnityEngine.Random.Range(1, cumulatedChoiceWeightList[nbChoices - 1] + 1);
                // then we just loop through the choices looking for the first choice that
                // has a equal or higher cumulated weight than the decider
                int chosenChoice = cumulatedChoiceWeightList.FindIndex((int weightChoice) =>
                {
                    return randDecider <= weightChoice;
                });

                previousSpecialChoice = chosenChoice;

                return GDModel.instance.animStand_SpecialTagList[chosenChoice];
            }
        }

        // -1 when the list is empty or every weight is zero; the caller then uses its base tag.
        return -1;
    }
}
