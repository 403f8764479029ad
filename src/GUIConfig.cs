/*
 * Data classes that describe which GUI elements and tagged sub-clips are shown, and what state a
 * button gets. They are built from XML nodes or copied from each other. A GUIConfig holds element
 * configs, and each element config holds tag configs. The copy constructors build new objects at
 * every level, so editing a copy leaves the source unchanged. GUIManager stores the element
 * configs per element type and applies them to live elements.
 */
using System.Collections.Generic;
using MelviFen.Unity;

public class GUITagConfig {
    public string  tag = string.Empty;
    /// <summary>
    /// When this is non-empty, isButtonConfig is true and GUIManager records the string as the
    /// state of the button named by tag.
    /// </summary>
    public string  stateBtns = string.Empty;
    public bool    isVisible = true;

    public GUITagConfig() {
    }

    /// <summary>
    /// A null source leaves the defaults: empty tag and state, visible.
    /// </summary>
    public GUITagConfig(GUITagConfig tagConfigToCopy) {
        if (tagConfigToCopy != null) {
            tag = tagConfigToCopy.tag;
            stateBtns = tagConfigToCopy.stateBtns;
            isVisible = tagConfigToCopy.isVisible;
        }
    }

    /// <summary>
    /// Missing attributes fall back to the same defaults as the empty constructor, so a node
    /// without "visible" yields a visible tag.
    /// </summary>
    public GUITagConfig(XMLNode node) {
        if (node != null) {
            tag         = Utils.GetXMLNodeAttribute(node, "tag", string.Empty);
            stateBtns   = Utils.GetXMLNodeAttribute(node, "state", string.Empty);
            isVisible   = Utils.GetXMLNodeAttributeBool(node, "visible", true);
        }
    }

    public bool isButtonConfig {
        get {
            return !string.IsNullOrEmpty(stateBtns);
        }
    }

    public override string ToString() {
        return "tag=" + tag + " visible=" + isVisible + " btnState=" + stateBtns;
    }
}

public class GUIConfig {
    public List<GUIElemConfig> GUIElemConfigList = new List<GUIElemConfig>();

    public GUIConfig() {
    }

    /// <summary>
    /// A null list gives an empty config. Each entry is rebuilt through the GUIElemConfig copy
    /// constructor rather than shared.
    /// </summary>
    public GUIConfig(List<GUIElemConfig> _GUIElemConfigList) {
        if (_GUIElemConfigList != null) {
            foreach (GUIElemConfig elemConfig in _GUIElemConfigList)
                GUIElemConfigList.Add(new GUIElemConfig(elemConfig));
        }
    }

    public GUIConfig(GUIConfig configToCopy) {
        if (configToCopy != null) {
            foreach (GUIElemConfig elemConfig in configToCopy.GUIElemConfigList)
                GUIElemConfigList.Add(new GUIElemConfig(elemConfig));            
        }
    }
}

public class GUIElemConfig {
    public List<GUITagConfig>    listTagConfig = new List<GUITagConfig>();
    public GUIManager.GUI_ELEM_TYPE guiType;
    public bool             isVisible  = true;

    public GUIElemConfig() {
    }

    public GUIElemConfig(GUIElemConfig configToCopy) {
        if (configToCopy != null) {
            guiType = configToCopy.guiType;
            isVisible = configToCopy.isVisible;
            foreach (GUITagConfig tagConfig in configToCopy.listTagConfig)
                listTagConfig.Add(new GUITagConfig(tagConfig));
        }
    }

    public GUIElemConfig(XMLNode node) {
        if (node != null) {
            // The "name" attribute is read as an integer and cast to the enum, so a missing
            // attribute gives 0, which is NONE.
            guiType = (GUIManager.GUI_ELEM_TYPE)Utils.GetXMLNodeAttributeInteger(node, "name", 0);
            isVisible = Utils.GetXMLNodeAttributeBool(node, "visible", true);
            // Every child node becomes one tag config, in document order.
            foreach (XMLNode n in node.children) {
                listTagConfig.Add(new GUITagConfig(n));
            }

        }
    }

    public void Dump() {
        Log.Print("        GUIElemConfig type=" + guiType.ToString() + " visible=" + isVisible, Log.CHANNEL.HUD);
        foreach (GUITagConfig tagConfig in listTagConfig) {
            Log.Print("                " + tagConfig.ToString(), Log.CHANNEL.HUD);
        }
    }
}
