/*
 * Holds the state of a decor window component: the static decor name, the window rect, saving
 * flags and text, background tiles being loaded and unloaded, and counters, offsets and steps for
 * a grid of screens. The static isMouseOver tests the pointer against the window of the current
 * instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIDecorMode : MonoBehaviour
{
    public static string decorName = string.Empty;
    protected const string LABEL_SETTINGS_SEPARATION = "--------------------------------------------";
    private Rect windowRectTitle;
    /// <summary>
    /// Read by isMouseOver; while it is null, that test answers false.
    /// </summary>
    public static GUIDecorMode instance;
    /// <summary>
    /// Exposes isSaving read-only.
    /// </summary>
    public bool getIsSaving { get { return isSaving;}}

    private float heightMinWindow = 300;
    private GUIStyle resultStyle;
    int sizeTexture = 512;
    int nbScreenX = 30;
    int nbScreenY = 30;
    int currentScreenX;
    int currentScreenY;
    float offsetXByRank;
    float offsetYByRank;
    float offsetXStep;
    float offsetYStep;
    Vector3 startPosScreen;

    PickingContext picking; 
    public string savingText = string.Empty;
    public bool isSaving = false;
    List<BackgroundTile> loadingTiles;
    List<BackgroundTile> unloadingTiles;
    public int loadingTilesCount { get { return loadingTiles.Count; } }
    /// <summary>
    /// True while any tile is still in the loading list.
    /// </summary>
    public bool elementsLoading { get { return !(loadingTiles.Count == 0); } }
    private bool _goToNextFrame = false;
    private bool _autoFlash = false;

    private Vector3 _offset;
    private Vector3 _newLineOffset;
    private float _tileSize;
    private List<Camera> _deactivatedCams;
    private string _currentDecor;
    public string currentDecorName { get { return _currentDecor; } }
    private string _currentDecorPath;
    private string _snapshotsFolder;
    /// <summary>
    /// Static, so the scroll position is shared across instances.
    /// </summary>
    static Vector2 scrollPosition;

    public static bool isMouseOver()
    {
        Vector3 vMousePos = Input.mousePosition;
        // Flips Y from screen space, which counts from the bottom, into GUI space, which counts
        // from the top, before the rect test.
        vMousePos.y = Screen.height - vMousePos.y;

        if (instance != null && instance.windowRectTitle.Contains(vMousePos))
        {
            return true;
        }
        return false;
    }
}
