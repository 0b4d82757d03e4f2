/*
 * IMGUI debug overlay that, while m_showMenu is true, lays out a centred scrollable column of
 * buttons. Each button is identified by its position, counted in stageCount. A button fires on a
 * mouse click, or when m_controllerSelectionIndex equals its position while m_controlSelect is
 * set, and firing clears m_controlSelect. The instance registered in Start, a timestamp string and
 * a version string are available to other code through statics.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Core/Debugging/DebugMenu")]
public class DebugMenu : JALTAVELMonoBehaviour 
{
	static protected DebugMenu s_instance;

	public bool m_aiPathsEnabled = true;

	static protected float s_inputRepeatDelay = 0.4f;
	static protected float s_inputRepeatInterval = 0.05f;
	
	public string[] m_animDebuggerObservedAnimations;
	public string[] m_animDebuggerBonePaths;

	protected bool m_showMenu = false;

	public bool m_simulateLowFPS = false;

	public GameObject m_fpsCounterTemplate;
	protected GameObject m_fpsCounter;
	public GameObject m_freeVideoCameraTemplate;

	public GameObject m_animDebuggee;
	public bool m_autoDebugPlayerAnims = false;
	public bool m_hideZeroWeightAnims = false;

	protected bool m_lastDebugMenuOpenControlState = false;

	public bool showMenu{ get {return m_showMenu;} }
	
	protected bool m_controlSelect = false;
	protected int m_controllerSelectionIndex;
	protected int m_controllerSubSelectionIndex;
	/// <summary>
	/// Count of selectable buttons, rewritten at the end of each menu draw; until then the default
	/// 16 drives the scroll estimate.
	/// </summary>
	protected int m_selectionCount = 16;

	protected bool m_controlReleased = true;

	protected GUIStyle m_buttonNormal;
	protected GUIStyle m_buttonSelected;
	protected GUIStyle m_buttonDown;

	protected float m_inputNextRepeat = 0.0f;

	protected List<string> m_hintIds;
	protected int m_hintIndex;
	protected float m_hintIndexFloat;
	
	protected float m_timeScaleMultiplier = 10.0f;
	
	protected Vector2 m_scrollPosition;

	protected int m_lastHintControlFrame = -1;
	
	protected float m_lastUpdateRealTimestamp = 0.0f;
	
	protected string m_manualIdEntry = string.Empty;

	protected bool m_wasGamePaused = false;
	protected bool m_wasCursorShown = false;
	protected bool m_wasCursorLocked = false;


	protected void OnGUI()
	{
		bool isAndroidPauHack = false;


		RenderAnimDebug();
		
		if (m_showMenu)
		{
			m_buttonNormal = new GUIStyle( GUI.skin.button );
			
			m_buttonSelected = new GUIStyle( GUI.skin.button );
			m_buttonSelected.normal = m_buttonNormal.hover;
			m_buttonDown = new GUIStyle( GUI.skin.button );
			m_buttonDown.normal = m_buttonNormal.active;
			m_buttonDown.hover = m_buttonNormal.active;

			int stageCount = 0;

			Vector2 boxSize;
			
			
			boxSize.x = Screen.width * 0.75f;
			boxSize.y = Screen.height * 0.2f;
			
			// The menu box takes 45% of the screen width and 60% of its height.
			boxSize.x = Screen.width * 0.45f;
			boxSize.y = Screen.height * 0.6f;

			// Buttons are 3% of the screen height but at least 24 pixels: a 600-pixel screen gives
			// 18, raised to 24, and a 1080-pixel screen gives 32.4.
			float buttonHeight = Screen.height * 0.03f > 24.0f ? Screen.height * 0.03f : 24.0f;
			GUILayoutOption button_HeightOption = GUILayout.Height( buttonHeight );

			// Estimates the content height as m_selectionCount-1 buttons separated by
			// m_selectionCount-2 collapsed margins, plus the outer button margins and scroll-view
			// padding and margins.
			float scrollViewHeight = buttonHeight * (m_selectionCount-1);
			scrollViewHeight += Mathf.Max(GUI.skin.button.margin.top, GUI.skin.button.margin.bottom)*(m_selectionCount-2);
			scrollViewHeight += GUI.skin.button.margin.top + GUI.skin.scrollView.padding.top + GUI.skin.scrollView.margin.top;
			scrollViewHeight += GUI.skin.button.margin.bottom + GUI.skin.scrollView.padding.bottom + GUI.skin.scrollView.margin.bottom;

			if (scrollViewHeight > boxSize.y)
			{
				// Scroll follows the controller selection: the overflow is split into
				// m_selectionCount-2 equal steps and the index minus one, clamped to 0..count-2,
				// picks the step. With 100 pixels of overflow, a count of 3 and an index of 2, the
				// offset is 100. This overrides manual scrolling every frame.
				m_scrollPosition = new Vector2(0.0f, (scrollViewHeight - boxSize.y) * Mathf.Clamp( m_controllerSelectionIndex - 1, 0, m_selectionCount - 2)) / (m_selectionCount-2);
			}

			// The buttons sit in a scroll view inside a box centred on the screen.
			GUILayout.BeginArea(new Rect((Screen.width - boxSize.x) * 0.5f, (Screen.height - boxSize.y) * 0.5f, boxSize.x, boxSize.y));
			m_scrollPosition = GUILayout.BeginScrollView(m_scrollPosition);

			/////////////////
			// Show FPS
			if (GUILayout.Button( m_fpsCounter != null ? "Hide FPS" : "Show FPS", m_controllerSelectionIndex == stageCount ? m_buttonSelected : m_buttonNormal, new GUILayoutOption[] { button_HeightOption } ) || (m_controllerSelectionIndex == stageCount && m_controlSelect) )
			{
				m_controlSelect = false;
				if (m_fpsCounter == null && m_fpsCounterTemplate != null)
				{
				}
				else
				{
					DestroyImmediate(m_fpsCounter);
					m_fpsCounter = null;
				}
			}
			++stageCount;

			if (isAndroidPauHack == false)
			{	
				/////////////////
				// Low FPS simulation
				if (GUILayout.Button( m_simulateLowFPS ? "Disable Low FPS Simulation" : "Enable Low FPS Simulation"
				                        , m_controllerSelectionIndex == stageCount ? m_buttonSelected : m_buttonNormal
		                                , new GUILayoutOption[] { button_HeightOption } 
				                        ) 
					|| (m_controllerSelectionIndex == stageCount && m_controlSelect) )
				{
					m_controlSelect = false;
					m_simulateLowFPS = !m_simulateLowFPS;
				}
			}
			// stageCount advances even when a button is not drawn, so each button keeps a fixed
			// selection index.
			++stageCount;
			
			if (GUILayout.Button( "Return", m_controllerSelectionIndex == stageCount ? m_buttonSelected : m_buttonNormal, new GUILayoutOption[] { button_HeightOption } ) || (m_controllerSelectionIndex == stageCount && m_controlSelect) )
			{
				m_controlSelect = false;
			}
										
		
			GUILayout.EndScrollView();
			GUILayout.EndArea();

			// Saved for the next frame's scroll estimate, which runs before this frame's buttons
			// have been counted.
			m_selectionCount = stageCount + 1;
		}
	}
	
	protected void Start()
	{
		s_instance = this;
	}

	void RenderAnimDebug()
	{
		if (m_animDebuggee == null)
		{
			return;
		}
	}

	/// <summary>
	/// Builds a year-month-day-hour-minute-second string from local time, padding each field below
	/// 10 by hand, so 7 becomes 07 and the result has a fixed length for four-digit years.
	/// </summary>
	public static string GetTimeStamp()
	{
		string ret = string.Empty;
		DateTime now = DateTime.Now;
		ret += now.Year;
		ret += now.Month > 9 ? now.Month.ToString() : "0" + now.Month;
		ret += now.Day > 9 ? now.Day.ToString() : "0" + now.Day;
		ret += now.Hour > 9 ? now.Hour.ToString() : "0" + now.Hour;
		ret += now.Minute > 9 ? now.Minute.ToString() : "0" + now.Minute;
		ret += now.Second > 9 ? now.Second.ToString() : "0" + now.Second;
		return ret;
	}

	public static string GetVersion()
	{
		return "TBI";
	}

	/// <summary>
	/// Null until a DebugMenu has run Start; if several start, the most recent one is returned.
	/// </summary>
	public static DebugMenu GetInstance()
	{
		return s_instance;
	}

}
