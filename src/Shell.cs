/*
 * Runs the front-end menu scene: a title screen, a briefing screen that starts the first level,
 * quitting, and a victory screen. Start reuses or creates a GameInfo and chooses the victory
 * screen when GameInfo's maximum level equals its final level and victory has not been done. OnGUI
 * draws the current screen and then handles requests stored by RequestStateChange: it fades to
 * opaque, switches state and fades back out. Level loading and quitting happen from OnGUI once
 * their state is reached.
 */
using UnityEngine;

public enum ShellState
{
	Title,
	About,
	LoadLevel,
	Quit,
	Victory,
	NoState
}


public class Shell : MonoBehaviour 
{
	// Public members
	public GameInfo m_gameInfoPrefab;
	public GUISkin m_skin;
	/// <summary>
	/// Start overwrites this, choosing Title or Victory.
	/// </summary>
	public ShellState m_state = ShellState.Title;
	public string m_titleString;
	public string m_subtitleString;
	public string m_aboutTitleString;
	public string m_aboutSubtitleString;
	public string m_playString;
	public string m_aboutString;
	public string m_quitString;
	public string m_aboutButtonString;
	public string m_victoryString;
	public string m_victoryCaption;
	public string m_victoryButtonString;
	public Rect m_titleRect;
	public Rect m_subtitleRect;
	public Rect m_playRect;
	public Rect m_quitRect;
	public Rect m_aboutBoxRect;
	public Rect m_aboutButtonRect;
	public Rect m_versionRect;

	// Private members
	private GameInfo m_gameInfo;
	private float m_loadedAt;
	private float m_stateChangeDuration = 0.5f;
	private float m_introFadeTime = 2.0f;
	/// <summary>
	/// Time at which the fade back out after a switch ends; the switch sets it only when the new
	/// state is neither LoadLevel nor Quit.
	/// </summary>
	private float m_stateChangeEndTime = 0.0f;
	private float m_stateRequestedAt = 0.0f;
	private ShellState m_nextState;
	/// <summary>
	/// Index into GameInfo's level list of the scene to load.
	/// </summary>
	private int m_nextLevelIndex;
	private string m_versionNumber = "1.1";
	
	private string m_aboutBoxString = 
		@"Evil shapes have ravaged the world of TRI and
										driven the triangle clan away to safer lands.
										
										Except for you.
										
										You are the last remaining defender of your kind.
										Your mission is no less than to single-handedly
										destroy the invaders and liberate TRI!";
		
	
	private string m_victoryBoxString = @"No longer will the proud triangle clan live
										in fear. Your heroic deeds will live on in
										triangle lore for centuries to come!
										
										TRI designed and developed by Minotro Zenvalor.
										Original music by Minotro Zenvalor.
										
										Thanks for playing!";

	// Methods
	
	void OnGUI() 
	{
		// Fetched on every call, though only LoadLevel indexes into it.
		string[] levels = m_gameInfo.GetLevelList();
		
		switch (m_state)
		{
		case ShellState.Title:
			
			GUI.skin = m_skin;
			
			GUIStyle titleStyle = m_skin.GetStyle("Title_AlignRight");
			GUIStyle captionStyle = m_skin.GetStyle("Caption_AlignRight");
			GUIStyle buttonStyle = m_skin.GetStyle("Text_AlignRight");
			
			GUI.Label (m_titleRect, m_titleString, titleStyle);
			GUI.Label (m_subtitleRect, m_subtitleString, captionStyle);
			
	    	bool play = GUI.Button (m_playRect, m_playString, buttonStyle);
	    	bool quit = GUI.Button (m_quitRect, m_quitString, buttonStyle);
			
			Color xcol = new Color(1.0f, 1.0f, 1.0f, 0.2f );
			GUI.color = xcol;
			GUI.Label (m_versionRect, "Version " + m_versionNumber, captionStyle);
			GUI.color = Color.white;
			
			// Play leads to the briefing screen, not straight into a level.
			if (play)
			{
				m_gameInfo.PlayMenuSound();
				
				RequestStateChange(ShellState.About);
			}
			else if (quit)
			{
				m_gameInfo.PlayMenuSound();
				
				RequestStateChange(ShellState.Quit);
			}
	    	
			break;
		
		case ShellState.About:
			
			GUI.skin = m_skin;
			
			GUIStyle aboutTitleStyle = m_skin.GetStyle("Title_AlignRight");
			GUIStyle aboutCaptionStyle = m_skin.GetStyle("Caption_AlignRight");
			GUIStyle aboutButtonStyle = m_skin.GetStyle("Text_AlignRight");
			
			GUI.Label (m_titleRect, m_aboutTitleString, aboutTitleStyle);
			GUI.Label (m_subtitleRect, m_aboutSubtitleString, aboutCaptionStyle);
			GUI.Label (m_aboutBoxRect, m_aboutBoxString, aboutCaptionStyle);
	    	bool about = GUI.Button (m_aboutButtonRect, m_aboutButtonString, aboutButtonStyle);
			
			if (about)
			{
				m_gameInfo.PlayMenuSound();
				
				m_nextLevelIndex = 0; // Always load the first level of the game
				RequestStateChange(ShellState.LoadLevel);
			}
			
			break;
		
		case ShellState.LoadLevel:
			// Records the chosen index on GameInfo before loading the scene whose name is at that
			// index.
			m_gameInfo.SetCurrentLevel(m_nextLevelIndex);
			Application.LoadLevel(levels[m_nextLevelIndex]);
			break;
		
		case ShellState.Victory:
			
			GUI.skin = m_skin;
			
			GUIStyle victoryTitleStyle = m_skin.GetStyle("Title_AlignRight");
			GUIStyle victoryCaptionStyle = m_skin.GetStyle("Caption_AlignRight");
			GUIStyle victoryButtonStyle = m_skin.GetStyle("Text_AlignRight");
			
			GUI.Label (m_titleRect, m_victoryString, victoryTitleStyle);
			GUI.Label (m_subtitleRect, m_victoryCaption, victoryCaptionStyle);
			GUI.Label (m_aboutBoxRect, m_victoryBoxString, victoryCaptionStyle);
	    	bool victorydone = GUI.Button (m_aboutButtonRect, m_victoryButtonString, victoryButtonStyle);
			
			// The victory button quits the application rather than returning to the title.
			if (victorydone)
			{
				Application.Quit();
			}
			
			break;
		
		case ShellState.Quit:
			
			Application.Quit();
			break;
		}
		
		// Fade to opaque: alpha rises as lerp², reaching 0.25 at half of the 0.5 s duration.
		if (m_nextState != ShellState.NoState)
		{	
			float lerp = Mathf.Clamp((Time.time - m_stateRequestedAt) / m_stateChangeDuration, 0.0f, 1.0f);
			Color color = new Color(1.0f, 1.0f, 1.0f, lerp * lerp);
			GUI.color = color;
			Rect fadeRect = new Rect(0, 0, Screen.width, Screen.height);
			GUI.Box(fadeRect, "");
			GUI.color = Color.white;
			
			if (lerp >= 1.0f)
			{
				m_state = m_nextState;
				m_nextState = ShellState.NoState;
				
				// LoadLevel and Quit leave the screen opaque, since the scene is replaced or the
				// application exits.
				if (m_state != ShellState.LoadLevel && m_state != ShellState.Quit)
				{
					m_stateChangeEndTime = Time.time + m_stateChangeDuration;
				}
			}
		}
		else if (m_stateChangeEndTime > Time.time)
		{
			// Fade back out: with 0.25 s left of 0.5, lerp is 0.5 and alpha 0.25.
			float lerp = Mathf.Clamp((m_stateChangeEndTime - Time.time) / m_stateChangeDuration, 0.0f, 1.0f);
			Color color = new Color(1.0f, 1.0f, 1.0f, lerp * lerp);
			GUI.color = color;
			Rect fadeRect = new Rect(0, 0, Screen.width, Screen.height);
			GUI.Box(fadeRect, "");
			GUI.color = Color.white;
		}
		
		// Title and Victory also fade in from opaque over 2 s after the scene loads; 1 s in, alpha
		// is 1 - 0.25 = 0.75.
		if (m_state == ShellState.Title || m_state == ShellState.Victory)
		{
			float lerp = Mathf.Clamp((Time.time - m_loadedAt) / m_introFadeTime, 0.0f, 1.0f);
			Color color = new Color(1.0f, 1.0f, 1.0f, 1.0f - lerp * lerp);
			GUI.color = color;
			Rect fadeRect = new Rect(0, 0, Screen.width, Screen.height);
			GUI.Box(fadeRect, "");
			GUI.color = Color.white;
		}
	}
	
	void Start () 
	{
		m_loadedAt = Time.time;
		
		m_nextState = ShellState.NoState;
		
		m_gameInfo = (GameInfo) FindObjectOfType(typeof(GameInfo));
		// Reuses any GameInfo already present; the prefab is instantiated only when none is found.
		if (!m_gameInfo)
		{
			m_gameInfo = (GameInfo) Instantiate(m_gameInfoPrefab);
		}
		
		// Once the victory screen is chosen, FlagVictoryComplete is called on GameInfo and this
		// object's AudioSource starts playing.
		if (m_gameInfo.GetMaxLevel() == m_gameInfo.GetFinalLevel() 
				 && !m_gameInfo.HasDoneVictory())
		{
			m_state = ShellState.Victory;
			m_gameInfo.FlagVictoryComplete();
			AudioSource audioSource = (AudioSource)GetComponent(typeof(AudioSource));
			audioSource.Play();
		}
		else
		{
			m_state = ShellState.Title;
		}
	}
	
	// Private
	private void RequestStateChange(ShellState state)
	{
		// Only records the target and the time; OnGUI does the fade and the switch.
		m_nextState = state;
		m_stateRequestedAt = Time.time;
	}
}
