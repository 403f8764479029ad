/*
 * A MonoBehaviour base for GUI elements that wraps a movie clip and registers itself with
 * GUIManager under its element type. It shows or hides the whole clip or tagged parts of it,
 * mainly by moving objects between render layers. GUIManager calls ApplyConfig with stored configs
 * whenever an element is added, its clip changes or configs change. Tag lookups are cached per
 * clip. A few tag names are redirected to other clips or to the mobile buddies state before
 * visibility is applied.
 */
using UnityEngine;
using System.Collections.Generic;
using MelviFen.Unity;

public class GUIElemBase : MonoBehaviour {
    protected UMovieClip _movieClip = null;
    public UMovieClip guiMovieClip {
        get { return _movieClip; }
        // The caches hold lookups into the old clip, so they are cleared on replacement. The
        // second UpdateGuiElem call reapplies stored configs to the new clip, and it does nothing
        // while the clip is null.
        set {
            if (GUIManager.Instance != null)
                GUIManager.Instance.UpdateGuiElem(this);
            _movieClip = value;
            m_dicTagMc.Clear();
            m_dicTagAllMcs.Clear();
            m_dicNameAllMcs.Clear();
            if (GUIManager.Instance != null)
                GUIManager.Instance.UpdateGuiElem(this);
        }
    }

    GUIManager.GUI_ELEM_TYPE _guiElemType = GUIManager.GUI_ELEM_TYPE.NONE;
    public GUIManager.GUI_ELEM_TYPE guiType {
        get { return _guiElemType; }
        // The element is removed under its old type before the change and re-added under the new
        // one, so the manager's per-type list never keeps it under a stale key. AddGuiElem ignores
        // NONE.
        set {
            if (GUIManager.Instance != null)
                GUIManager.Instance.RemoveGuiElem(this);
            _guiElemType = value;
            if (GUIManager.Instance != null)
                GUIManager.Instance.AddGuiElem(this);
        }
    }

    // Cache
    protected Dictionary<string, UMovieClipBase> m_dicTagMc = new Dictionary<string, UMovieClipBase>();
    protected Dictionary<string, UMovieClipBase[]> m_dicTagAllMcs = new Dictionary<string, UMovieClipBase[]>();
    protected Dictionary<string, UMovieClipBase[]> m_dicNameAllMcs = new Dictionary<string, UMovieClipBase[]>();

    public GUIElemBase(GUIManager.GUI_ELEM_TYPE guiElemType) {
        guiType = guiElemType;
    }

	public virtual void OnDestroy () {
        if (GUIManager.Instance != null)
            GUIManager.Instance.RemoveGuiElem(this);
    }

    public void SetGuiVisible(bool visible) {
        SetClipVisible(guiMovieClip, visible);
        MobilePatch_SetGuiVisible(visible);
    }

    /// <summary>
    /// Tagged clips are tried first. Only when none are found does it fall back to a layer of the
    /// same name, toggled through its Visible property. Returns true if either matched. Returns
    /// false when there is no clip, and ApplyConfig logs that case.
    /// </summary>
    public bool SetTagVisible(string strTagName, bool visible) {
        bool ret = false;
        if (guiMovieClip != null) {
            UMovieClipBase[] clips = null;
            clips = FindAllByTag(strTagName);
            // This can replace the clip list and the visibility flag before they are used below.
            MobilePatch_SetTagVisible(ref strTagName, ref visible, ref clips);
            if (clips != null && clips.Length > 0) {
                ret = true;
                foreach (UMovieClipBase clip in clips)
                    SetClipVisible(clip, visible);
            }
            else {
                UMovieClipLayer layer = guiMovieClip.GetLayer(strTagName);
                if (layer != null) {
                    ret = true;
                    layer.Visible = visible;
                }
            }
        }

        return ret;
    }

    public void SetClipVisible(UMovieClipBase mClip, bool visible) {
        if (mClip != null) {
            // 11 and 17 match GUIManager.LAYER_GUI and LAYER_HIDDEN. The layer is applied to the
            // whole subtree of the clip.
            int layer = 11;

            if (!visible)
                layer = 17;

            Utils.SetLayerRecursively(mClip.gameObject, layer);
        }
    }

    /// <summary>
    /// Unlike SetClipVisible, this toggles the UMovieClipElement on the clip's parent and leaves
    /// layers untouched.
    /// </summary>
    public void SetUMovieClipVisible(UMovieClip mcClip, bool bVisible) {
        if (mcClip == null || mcClip.transform.parent == null)
            return;

        UMovieClipElement element = mcClip.transform.parent.GetComponent<UMovieClipElement>();
        if (element != null)
            element.Visible = bVisible;
    }

    /// <summary>
    /// Configs for a different type are ignored. The whole clip is set first and tags after.
    /// Because layers are applied recursively, a config with isVisible false and one tag with
    /// isVisible true hides the tree and then moves that tag's subtree back to the visible layer.
    /// </summary>
    public void ApplyConfig(GUIElemConfig guiConfig) {
        if (guiConfig == null)
            return;
        
        if (guiConfig.guiType == guiType) {
        	SetGuiVisible(guiConfig.isVisible);
        	
            foreach (GUITagConfig tagConfig in guiConfig.listTagConfig) {
                if (!SetTagVisible(tagConfig.tag, tagConfig.isVisible)) {
                    Log.Print("ApplyConfig not found on Elem '"+name+"' tag='"+_movieClip.tag+"'\n", Log.CHANNEL.HUD);
                }
            }
        }
    }

    /// <summary>
    /// Results, including nulls, are cached per tag until the clip is replaced through
    /// guiMovieClip.
    /// </summary>
    protected UMovieClipBase FindByTag(string strTag) {
        UMovieClipBase mcTagged = null;
        if (!m_dicTagMc.TryGetValue(strTag, out mcTagged)) {
            mcTagged = guiMovieClip.FindByTag(strTag);
            m_dicTagMc[strTag] = mcTagged;
        }

        return mcTagged;
    }

    /// <summary>
    /// Caches arrays, including null results, the same way FindByTag does. The cached array is
    /// returned to every caller. It needs guiMovieClip to be non-null when the tag is not cached
    /// yet.
    /// </summary>
    protected UMovieClipBase[] FindAllByTag(string strTag) {
        UMovieClipBase[] mcTagged = null;
        if (!m_dicTagAllMcs.TryGetValue(strTag, out mcTagged)) {
            mcTagged = guiMovieClip.FindAllByTag(strTag);
            m_dicTagAllMcs[strTag] = mcTagged;
        }

        return mcTagged;
    }

    protected UMovieClipBase[] FindAllByName(string strTag) {
        UMovieClipBase[] mcTagged = null;
        if (!m_dicNameAllMcs.TryGetValue(strTag, out mcTagged)) {
            mcTagged = guiMovieClip.FindAllByName(strTag);
            m_dicNameAllMcs[strTag] = mcTagged;
        }

        return mcTagged;
    }

    /// <summary>
    /// Tags ending in "btn_mission_1" are redirected to clips found by name. The three buddy tags
    /// instead record visibility in the mobile buddies state and then fall through to the shared
    /// "btn_friends" clips.
    /// </summary>
    protected void MobilePatch_SetTagVisible(ref string _strTagName, ref bool _bVisible, ref UMovieClipBase[] _clips) {
        bool bBuddies = false;
        if (_strTagName.EndsWith("btn_mission_1")) {
            _clips = FindAllByName("INTERFACE_HUD_missions_btn_mission_icon(Clone)");
        }
        else if (_strTagName.EndsWith("btn_buddy_caro")) {
            _clips = null;
            PopupMobileBuddiesState.BuddiesState.SetGuiElemVisible(MobileBuddiesState.GuiElem.Caro, _bVisible);
            bBuddies = true;
        }
        else if (_strTagName.EndsWith("btn_buddy")) {
            _clips = null;
            PopupMobileBuddiesState.BuddiesState.SetGuiElemVisible(MobileBuddiesState.GuiElem.PlayingFriend, _bVisible);
            bBuddies = true;
        }
        else if (_strTagName.EndsWith("btn_buddy_ajout_amis")) {
            _clips = null;
            PopupMobileBuddiesState.BuddiesState.SetGuiElemVisible(MobileBuddiesState.GuiElem.InviteFriend, _bVisible);
            bBuddies = true;
        }

        // Visibility for "btn_friends" comes from the combined buddies state rather than from the
        // single tag's flag. If no such clip exists, SetTagVisible falls back to a layer named
        // after the original tag.
        if (bBuddies && _clips == null) {
            _clips = FindAllByTag("btn_friends");
            _bVisible = PopupMobileBuddiesState.BuddiesState.GuiElemVisible != 0;
        }
    }

    /// <summary>
    /// This runs after the whole clip has been moved to the hidden layer. It moves "btn_info2" back
    /// to the visible layer, so hiding the header leaves that button shown.
    /// </summary>
    protected void MobilePatch_SetGuiVisible(bool _bVisible) {
        if (guiMovieClip != null && !_bVisible && guiMovieClip.name.EndsWith("hud_header_root")) {
            UMovieClipBase btnInfo2 = FindByTag("btn_info2");
            SetClipVisible(btnInfo2, true);    
        }
    }
}
