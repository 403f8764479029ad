/*
 * Text entry for a game object: CreateComponent adds this component and Init binds it to a text
 * clip, adds a box collider sized to the clip's box, and switches off
 * Main.Instance.InputAuthorized until OnDestroy turns it back on. Each frame Update first checks
 * for a left click on that collider to gain or drop focus and to open the touch-screen keyboard.
 * While focused, ReadKeyboard filters the keyboard text through ValidateString into SetText, and
 * DoCursorBlinking redraws the text with a placeholder and a blinking cursor. SetText fires the
 * change callback only when the text really changes, and OnValidKey fires the validation callback
 * when the keyboard reports it is done. Every display write goes through SetInternalText, which
 * skips writes that would not change the TextMesh.
 */
using UnityEngine;
using System;

public class InputField : MonoBehaviour {

	/// <summary>
	/// The values combine bitwise, so a field can accept several classes at once; DIGIT is only
	/// another name for NUMBER.
	/// </summary>
	[Flags]
	public enum CHARSET {
		UPPERCASE = 1 << 0,
		LOWERCASE = 1 << 1,
		NUMBER = 1 << 2,
		DIGIT = NUMBER,
		SPECIAL = 1 << 3,
		SPACE = 1 << 4,
		/// <summary>
		/// (1 &lt;&lt; 5) - 1 = 31 sets bits 0 to 4, the same as combining all five classes;
		/// IsValidChar accepts every character at once when the charset equals this value exactly.
		/// </summary>
		ALL = (1 << 5) - 1
	}
	public enum CONVERT {
		NONE,
		TO_UPPER,
		TO_LOWER
	}
	public delegate void CallBackOnChange(string _text, object _userParam);
	public delegate void CallBackOnValid(string _text, object _userParam);
	
	//Movie Clip Text input 
	private MelviFen.Unity.UMovieClipText m_mcTextInputField = null;
	private TextMesh m_textMesh = null;

	//input string
	private string m_curString = null;
	/// <summary>
	/// Holds the text from the last SetText call so that repeated calls with the same text do not
	/// fire the change callback again.
	/// </summary>
	private string m_prevString = null;
	//blinking text
	private readonly string CURSOR = "|";
	private readonly float BLINK_DURATION = 1.0f;
	/// <summary>
	/// Seconds without keyboard activity, with the text still empty, before ReadKeyboard reopens
	/// the keyboard.
	/// </summary>
	readonly float KEYBOARD_FOCUS_DELAY = 5f;
	/// <summary>
	/// Suffix that DoCursorBlinking adds after the current text: the default text when the field is
	/// empty, then the cursor during the visible part of the blink.
	/// </summary>
	private string m_blinkStr = null;

	//flags
	private bool m_hasFocus = false;
	/// <summary>
	/// While locked, clicks neither give nor remove focus, although a click on the field still
	/// opens the keyboard.
	/// </summary>
	private bool m_isFocusLocked = false;
	private float m_blinkTime = 0.0f;
	
	//parameters
	private int m_maxLength = 255;
	private CallBackOnValid m_cbOnValid = null;
	private CallBackOnChange m_cbOnChange = null;
	private object m_cbUserParam = null;
	private CHARSET m_valideCharset = CHARSET.ALL;
	private CONVERT m_convertMode = CONVERT.NONE;
	private BoxCollider m_collider = null;
	private string m_defaultText = string.Empty;
	/// <summary>
	/// Set false in Init and read in DoCursorBlinking; while it is false, an empty field shows the
	/// default text as a placeholder.
	/// </summary>
	private bool m_isUserClearInput = false;
	
	private TouchScreenKeyboard m_keyboard = null;
	/// <summary>
	/// Time of the last keyboard activity or focus change, measured against KEYBOARD_FOCUS_DELAY in
	/// ReadKeyboard.
	/// </summary>
	private float m_keybDelayTime = 0.0f;

	/// <summary>
	/// The component is returned even when Init fails on a null _mcText; in that case
	/// m_mcTextInputField stays null and Update does nothing.
	/// </summary>
	public static InputField CreateComponent(GameObject _gameObject, MelviFen.Unity.UMovieClipText _mcText, int _maxLength, bool _setFocus, CallBackOnValid _onValid
		, CallBackOnChange _onChange = null, object _userParam = null, CHARSET _validCharset  = CHARSET.ALL, CONVERT _convertMode = CONVERT.NONE, string _defaultText = "") {
		InputField field = _gameObject.AddComponent<InputField>();
		field.Init(_mcText, _maxLength, _defaultText, _validCharset, _convertMode , _setFocus, _onValid, _onChange, _userParam);
		return field;
	}

	private bool Init(
		MelviFen.Unity.UMovieClipText _mcText, int _maxLength, string _defaultText,
		CHARSET _validCharset, CONVERT _convertMode
		, bool _setFocus, CallBackOnValid _onValid, CallBackOnChange _onChange, object _userParam = null) {
		if (_mcText == null) {
			Log.Warn("InputField movieClipText == null !",-1);
			return false;
		}
		m_mcTextInputField = _mcText;
		m_maxLength = _maxLength;
		m_defaultText = _defaultText;
		m_cbOnValid = _onValid;
		m_cbOnChange = _onChange;
		m_cbUserParam = _userParam;
		m_valideCharset = _validCharset;
		m_convertMode = _convertMode;
		m_isUserClearInput = false;

		m_textMesh = m_mcTextInputField.GetComponent<TextMesh>();

		// The clip's box size is divided by the clip's local scale because the collider lives in
		// the clip's scaled space; a box 200 wide on a clip scaled 2 on x gives a collider 100
		// wide, which the scale brings back to 200.
		Vector3 boxScale = m_mcTextInputField.Box.size;
		boxScale.x = boxScale.x / m_mcTextInputField.gameObject.transform.localScale.x;
		boxScale.y = boxScale.y / m_mcTextInputField.gameObject.transform.localScale.y;
		boxScale.z = boxScale.z / m_mcTextInputField.gameObject.transform.localScale.z;

		// Add collider on mc_text length
		m_collider = m_mcTextInputField.gameObject.AddComponent<BoxCollider>();
		// Offsetting the center by half the width and minus half the height makes the collider
		// extend right and down from the clip's origin, taken as its top-left corner; the z center
		// stays at its default.
		m_collider.center = new Vector3(boxScale.x * 0.5f, -boxScale.y * 0.5f, m_collider.center.z);
		m_collider.size = boxScale;

		m_curString = m_prevString = string.Empty;
		m_hasFocus = _setFocus;
		m_isFocusLocked = false;
		m_blinkTime = 0.0f;
		m_blinkStr = CURSOR;
		// Starting the timer here makes ReadKeyboard wait the full delay after creation before it
		// reopens a keyboard.
		m_keybDelayTime = Time.time;

		// Global input stays blocked for as long as this field exists; OnDestroy restores it.
		Main.Instance.InputAuthorized = false;

		// m_prevString is already empty at this point, so this call clears the display without
		// firing the change callback.
		SetText(string.Empty);

		return true;
	}

	/// <summary>
	/// Main.Instance may already be gone at teardown, so the flag is restored only when it still
	/// exists.
	/// </summary>
	void OnDestroy() {
		if(Main.Instance != null) {
			Main.Instance.InputAuthorized = true;
		}
	}

	/// <summary>
	/// The text is stored and shown as given, with no filtering; ReadKeyboard passes it through
	/// ValidateString first. While the field has focus, DoCursorBlinking redraws it with the cursor
	/// in the same frame.
	/// </summary>
	public void SetText(string _txt) {

		m_curString = _txt;
		SetInternalText(m_curString);

		//is the new string different from previous one ?
		//yes -> call event
		if(m_cbOnChange != null && m_prevString != m_curString) {
			m_cbOnChange(m_curString, m_cbUserParam);
		}
		m_prevString = m_curString;

	}

	public string GetText() {
		return m_curString;
	}

	/// <summary>
	/// Also public so that other code can trigger validation with the current text.
	/// </summary>
	public void OnValidKey() {
		if(m_cbOnValid != null) {
			m_cbOnValid(m_curString, m_cbUserParam);
		}
	}

	// Update is called once per frame
	void Update() {
		// Nothing runs until Init has succeeded; the click check comes first so that a focus
		// change already applies to this frame's keyboard read.
		if(m_mcTextInputField == null)
			return;

		CheckClick();

		if(m_hasFocus) {
			ReadKeyboard();
			DoCursorBlinking();
		} 
	}

	// to keep focus until an action occur
	public void LockFocus(bool _isFocusLocked) {
		m_isFocusLocked = _isFocusLocked;
	}

	/// <summary>
	/// Acts only on a left-button press in this frame, casting a ray through the mouse position
	/// from the second camera in Camera.allCameras, up to 110000 units, and looking for a hit on
	/// this field's clip.
	/// </summary>
	private void CheckClick() {
		if (!Input.GetMouseButtonDown(0))
			return;
		
		bool mouseOverCollider = false;
		
		Ray rayAction = Camera.allCameras[1].ScreenPointToRay(Input.mousePosition);
		RaycastHit[] hits = Physics.RaycastAll(rayAction, 110000f);
		// we hit something?
		if ( hits != null && hits.Length>0)
		{
			float bestDist = Mathf.Infinity;
			if (hits.Length>0)
			{
				// The object named "MaskCamera" is looked up on every click; when it exists, hits
				// on layer 18 count only if the hit point lies inside that camera's viewport,
				// between 0 and 1 on x and y.
				GameObject maskCameraObject = GameObject.Find("MaskCamera");
				Camera curentCamera = maskCameraObject != null ? maskCameraObject.GetComponent<Camera>() : null;
				
				for ( int i = 0;i< hits.Length;++i)
				{
					if (hits[i].transform.gameObject != m_mcTextInputField.gameObject)
						continue;
					
					{
						if (curentCamera!=null && hits[i].transform.gameObject.layer==18)
						{
							Vector3 pointCamView = curentCamera.WorldToViewportPoint(hits[i].point);
							if (pointCamView.x <0 || pointCamView.y < 0 || pointCamView.x > 1 || pointCamView.y>1)
							{
								continue;
							}
						}
						
						// Every hit that reaches this point is on the field itself, so any one of
						// them sets mouseOverCollider; bestDist only keeps the nearest.
						if (hits[i].distance < bestDist)
						{
							bestDist = hits[i].distance;
							mouseOverCollider  = true;
						}
					}
				}
			}
		}

		if(mouseOverCollider) {
			// An open, unfinished keyboard is kept, so a second click does not restart it with
			// fresh text.
			if(m_keyboard == null || m_keyboard.done == true) {
				m_keyboard = TouchScreenKeyboard.Open(m_curString);
			}
			// Gaining focus restarts the blink cycle and the keyboard delay timer.
			if(!m_hasFocus && !m_isFocusLocked) {
				m_blinkTime = 0.0f;
				m_hasFocus = true;
				m_keybDelayTime = Time.time;
			}
			// Shows the plain text until the next blink update adds the cursor or placeholder
			// again.
			SetInternalText(m_curString);
		} else if(m_hasFocus && !m_isFocusLocked) {
			// A click anywhere else drops focus unless it is locked, and an empty field goes back
			// to showing the default text.
			m_hasFocus = false;
			if(string.IsNullOrEmpty(m_curString)) {
				SetInternalText(m_defaultText);
			} else {
				SetInternalText(m_curString);
			}
		} 

	}

	private void ReadKeyboard() {

		// With a 5 second delay, a field that gets focus at t=10 with nothing typed reopens the
		// keyboard at t>=15, then waits another 5 seconds before trying again.
		if(m_keyboard == null || m_keyboard.active == false) {

			//reopen the keyboard after 5 seconds if nothing has been typed
			if(m_hasFocus && (Time.time - m_keybDelayTime) >= KEYBOARD_FOCUS_DELAY && string.IsNullOrEmpty(m_curString)) {

				//relaunch
				if (m_keyboard == null) {
					m_keyboard = TouchScreenKeyboard.Open(m_curString);
				} else {
					m_keyboard.active = true;
				}
				m_keybDelayTime = Time.time;
			} 
		}


		if(m_keyboard != null) {
			// The keyboard text is filtered again on every frame, so conversion, the charset and
			// the max length always apply; SetText fires the change callback only when the result
			// differs.
			SetText(ValidateString(m_keyboard.text));
			if(m_keyboard.active) {
				m_keybDelayTime = Time.time;
			}

			// After validation the reference is dropped, so the next click opens a new keyboard.
			if(m_keyboard.done) {
				OnValidKey();
				m_keyboard = null;
				m_keybDelayTime = Time.time;
			}
		}

	}

	/// <summary>
	/// Returns true as soon as the character matches any class in the charset; with
	/// UPPERCASE|NUMBER, 'A' and '7' pass while 'a' and '!' are rejected.
	/// </summary>
	private bool IsValidChar(char _c) {
	
		if(m_valideCharset == CHARSET.ALL) {
			return true;
		}

		if((m_valideCharset & CHARSET.SPACE) > 0 && Char.IsWhiteSpace(_c)) {
			return true;
		}

		if((m_valideCharset & CHARSET.NUMBER) > 0 && Char.IsDigit(_c)) {
			return true;
		}
		
		// Char.IsNumber also accepts numeric characters that are not decimal digits, such as
		// superscripts or fractions.
		if((m_valideCharset & CHARSET.NUMBER) > 0 && Char.IsNumber(_c)) {
			return true;
		}

		if((m_valideCharset & CHARSET.UPPERCASE) > 0 && Char.IsUpper(_c)) {
			return true;
		}

		if((m_valideCharset & CHARSET.LOWERCASE) > 0 && Char.IsLower(_c)) {
			return true;
		}

		// SPECIAL accepts whitespace as well as punctuation, so spaces pass with SPECIAL even
		// without SPACE; math and currency symbols such as '+' or '$' are not punctuation for
		// Char.IsPunctuation and are rejected.
		if((m_valideCharset & CHARSET.SPECIAL) > 0) {
			if(Char.IsPunctuation(_c) || Char.IsWhiteSpace(_c)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Null or empty input gives an empty string. Each character is converted before the charset
	/// test, so TO_UPPER with UPPERCASE alone turns "ab1" into "AB".
	/// </summary>
	private string ValidateString(string _str) {
		if(string.IsNullOrEmpty(_str)) {
			return string.Empty;
		}

		string strDest = string.Empty;

		int strIterator = 0;
		// The length limit counts only kept characters: with a max of 3 and LOWERCASE, "a-b-c-d"
		// gives "abc". A max of 0 or less gives an empty string.
		while(strIterator < _str.Length && strDest.Length < m_maxLength) {
			char c = _str[strIterator++];

			switch(m_convertMode) {
			case CONVERT.TO_UPPER : 
				c = Char.ToUpper(c);
				break;
			case CONVERT.TO_LOWER : 
				c = Char.ToLower(c);
				break;
			default:
				break;
			}

			if(IsValidChar(c)) {
				strDest += c;
			}

		} 

		return strDest;
	}

	private void DoCursorBlinking() {
		m_blinkTime += Time.deltaTime;
		// Repeat wraps the elapsed time into [0, 1), and the cursor shows once the phase passes
		// 0.2, so it is hidden for 0.2 s and shown for 0.8 s each second; at 2.5 s the phase is
		// 0.5 and the cursor shows.
		float mod = Mathf.Repeat( m_blinkTime, BLINK_DURATION);
		if(string.IsNullOrEmpty(m_curString) && !m_isUserClearInput) {
			m_blinkStr = m_defaultText;
		} else {
			m_blinkStr = string.Empty;
		}
		m_blinkStr += (mod > BLINK_DURATION * 0.2f) ? CURSOR : string.Empty;
		SetInternalText(m_curString + m_blinkStr);
	}

	/// <summary>
	/// Comparing with the TextMesh text avoids rewriting the same string every frame; when there is
	/// no TextMesh the current text counts as empty, so an empty string is never written.
	/// </summary>
	private void SetInternalText(string _txt) {
		if(m_mcTextInputField != null && GetInternalText() != _txt) {
			m_mcTextInputField.SetText(_txt);
		}
	}

	private string GetInternalText() {
		if(m_textMesh != null) {
			return m_textMesh.text;
		}
		return string.Empty;
	}

	/// <summary>
	/// Returns null before Init, or when Init failed.
	/// </summary>
	public BoxCollider GetBoxCollider() {
		return m_collider;
	}
}
