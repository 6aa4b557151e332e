/*
 * Runs one level as a state machine: an intro screen, play, a short delay after victory or defeat,
 * a defeat menu, and then leaving or reloading the level. Start builds the AI path graph and
 * deactivates the player and every AI until the Begin button activates them. Update ends play when
 * the player object goes inactive or when every AI does. OnGUI draws each screen, times the delays
 * and applies requested changes. RequestStateChange only stores a target and a time; OnGUI fades
 * the screen over m_stateChangeDuration and commits the change when the fade completes.
 */
using UnityEngine;

/// <summary>
/// NoState is used only as the empty value of m_nextState, meaning no change is pending.
/// </summary>
public enum LevelState
{
	Intro,
	Playing,
	DelayVictory,
	DelayDefeat,
	Defeat,
	ExitLevel,
	RetryLevel,
	NoState
}

public class LevelInfo : MonoBehaviour 
{
	// Public members
	public GUISkin m_skin;
	public string m_title;
	public string m_subtitle;
	public Rect m_titleRect;
	public Rect m_subtitleRect;
	public Rect m_buttonRect;
	public Rect m_button2Rect;
	// Protected members
	protected LevelState m_state;
	protected Player m_player;
	protected AI[] m_ai;
	protected float m_loadedAt;
	protected float m_startedTime;
	protected float m_introFadeTime = 0.5f;
	protected float m_endgameDelayTime = 2.0f;
	protected float m_stateChangeDuration = 0.5f;
	protected float m_stateRequestedAt = 0.0f;
	protected LevelState m_nextState;

	// Methods
	void OnGUI () 
	{
		GUI.skin = m_skin;
		GUIStyle titleStyle = m_skin.GetStyle("Title_AlignRight");
		GUIStyle captionStyle = m_skin.GetStyle("Caption_AlignRight");
		GUIStyle buttonStyle = m_skin.GetStyle("Text_AlignRight");
		
		// Intro, Defeat, ExitLevel and RetryLevel fade an opaque overlay away while a change is
		// pending, and the play states fade one in; either way the state is committed once lerp
		// reaches 1.
		if (m_state != LevelState.Playing && m_state != LevelState.DelayVictory && m_state != LevelState.DelayDefeat)
		{
			// Handle state transition pre-transition wind-down
			if (m_nextState != LevelState.NoState)
			{
				// Example: 0.25 s after the request with a 0.5 s duration, lerp is 0.5 and the
				// overlay alpha is 1 - 0.25 = 0.75.
				float lerp = Mathf.Clamp((Time.time - m_stateRequestedAt) / m_stateChangeDuration, 0.0f, 1.0f);
				Color color = new Color(1.0f, 1.0f, 1.0f, 1.0f - lerp * lerp);
				GUI.color = color;
				Rect fadeRect = new Rect(0, 0, Screen.width, Screen.height);
				GUI.Box(fadeRect, "");
				GUI.color = Color.white;
				
				if (m_nextState == LevelState.Playing)
				{
					Player player = (Player) FindObjectOfType(typeof(Player));
					if (player)
					{
						Vector3 normalScale = new Vector3(1,1,1);
						Vector3 bigScale = new Vector3(50,1,50);
						// The player shrinks from 50 times its normal x and z scale to normal size
						// over the same fade.
						player.transform.localScale = Vector3.Lerp(bigScale, normalScale, lerp);
					}
				}
				
				if (lerp >= 1.0f)
				{
					m_state = m_nextState;
					m_nextState = LevelState.NoState;
				}
			}
			else
			{
				Rect fadeRect = new Rect(0, 0, Screen.width, Screen.height);
				GUI.Box(fadeRect, "");
			}
		}
		else
		{
			// Handle state transition post-transition wind-up
			if (m_nextState != LevelState.NoState)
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
					m_nextState = LevelState.NoState;
				}
			}
		}
		
		switch (m_state)
		{
		
		case LevelState.Intro:
			
			// The title and Begin button show only while no change is pending, so Begin cannot be
			// pressed again during the fade.
			if(m_nextState == LevelState.NoState)
			{
				GUI.Label (m_titleRect, m_title, titleStyle);
				GUI.Label (m_subtitleRect, m_subtitle, captionStyle);
				
			    if(GUI.Button(m_buttonRect, "Begin", buttonStyle))
				{
					m_player.gameObject.active = true;
					foreach (AI ai in m_ai)
					{
						ai.gameObject.active = true;
					}
					
					GameInfo gameInfo = (GameInfo) FindObjectOfType(typeof(GameInfo));
					if (gameInfo)
					{
						gameInfo.PlayMenuSound();
					}
					
					// Player.HandleMove reads this to ease movement in after Begin.
					m_startedTime = Time.time;
					
					RequestStateChange(LevelState.Playing);
				}
			}
			break;
	
		case LevelState.Playing:
			
			break;
		
		case LevelState.DelayVictory:
		
			// Waits m_endgameDelayTime plus m_stateChangeDuration (2.5 s with the defaults) from
			// when Update entered this state; the request resets m_stateRequestedAt, so this test
			// stays false during the fade that follows.
			if (Time.time - m_stateRequestedAt > m_endgameDelayTime + m_stateChangeDuration)
			{
				RequestStateChange(LevelState.ExitLevel);
			}
			break;
			
		case LevelState.DelayDefeat:
		
			if (Time.time - m_stateRequestedAt > m_endgameDelayTime + m_stateChangeDuration)
			{
				RequestStateChange(LevelState.Defeat);
			}
			break;
	
		case LevelState.Defeat:
			{
				Rect fadeRect = new Rect(0, 0, Screen.width, Screen.height);
				GUI.Box(fadeRect, "");
				
				GUI.Label (m_titleRect, "Defeat", titleStyle);
				GUI.Label (m_subtitleRect, "Care to TRI again?", captionStyle);
				
		    	if(GUI.Button(m_buttonRect, "Retry", buttonStyle))
				{
					GameInfo gameInfo = (GameInfo) FindObjectOfType(typeof(GameInfo));
					if (gameInfo)
					{
						gameInfo.PlayMenuSound();	
					}
					
					RequestStateChange(LevelState.RetryLevel);
				}
				
		    	if(GUI.Button(m_button2Rect, "Exit", buttonStyle))
				{
					GameInfo gameInfo = (GameInfo) FindObjectOfType(typeof(GameInfo));
					if (gameInfo)
					{
						gameInfo.PlayMenuSound();	
					}
					
					RequestStateChange(LevelState.ExitLevel);
				}
			} break;
	
		// Asks GameInfo to load the next level on every OnGUI call while this state lasts.
		case LevelState.ExitLevel:
			{
				GameInfo gameInfo = (GameInfo) FindObjectOfType(typeof(GameInfo));
				if (gameInfo)
				{
					gameInfo.LoadNextLevel();
				}
			} break;
		
		case LevelState.RetryLevel:
			// Reloading the scene runs Start again on a new instance, which begins in Intro.
			Application.LoadLevel(Application.loadedLevel);
			break;
		}
		
		if (m_state == LevelState.Intro)
		{
			// Fades in from opaque after the scene loads; 0.25 s in, lerp is 0.5 and alpha 0.75.
			float lerp = Mathf.Clamp((Time.time - m_loadedAt) / m_introFadeTime, 0.0f, 1.0f);
			Color color = new Color(1.0f, 1.0f, 1.0f, 1.0f - lerp * lerp);
			GUI.color = color;
			Rect fadeRect = new Rect(0, 0, Screen.width, Screen.height);
			GUI.Box(fadeRect, "");
			GUI.color = Color.white;
		}
	
		if (m_nextState == LevelState.ExitLevel || m_nextState == LevelState.RetryLevel)
		{
			float lerp = Mathf.Clamp((Time.time - m_stateRequestedAt) / m_introFadeTime, 0.0f, 1.0f);
			Color color = new Color(1.0f, 1.0f, 1.0f, lerp*lerp);
			GUI.color = color;
			Rect fadeRect = new Rect(0, 0, Screen.width, Screen.height);
			GUI.Box(fadeRect, "");
			GUI.color = Color.white;
		}
	}
	
	void Update () 
	{
		switch (m_state)
		{
		case LevelState.Playing:
			
			// An inactive player object means death; the state switches directly, without a fade,
			// and the delay timer starts.
			if (m_player.gameObject.active == false && m_nextState != LevelState.DelayDefeat)
			{
				// Player is dead
				m_state = LevelState.DelayDefeat;
				m_stateRequestedAt = Time.time;
				break;
			}
			
			if (m_nextState == LevelState.NoState)
			{
				// Are there any enemies left?
				bool won = true;
				foreach(AI ai in m_ai)
				{
					if (ai.gameObject.active)
					{
						won = false;
						break;
					}
				}
				
				// Every AI being inactive counts as a win, and so does having no AI at all;
				// GameInfo then unlocks the next level.
				if (won)
				{
					// Player won, woot!
					m_state = LevelState.DelayVictory;
					m_stateRequestedAt = Time.time;
					
					GameInfo gameInfo = (GameInfo) FindObjectOfType(typeof(GameInfo));
					if (gameInfo)
					{
						gameInfo.UnlockNextLevel();
					}
					break;
				}
				else if (Input.GetKeyDown(KeyCode.Escape))
				{
					// Escape makes the player take a hit, which ends the run through the defeat
					// path on the next Update.
					Player player = (Player) FindObjectOfType(typeof(Player));
					player.TakeHit();
				}
			}
			break;
			
		case LevelState.Intro:
			break;
			
		case LevelState.Defeat:
			break;
		}
	}
	
	void Start () 
	{
		m_loadedAt = Time.time;
		
		m_nextState = LevelState.NoState;
		
		BuildAiGraph();
		
		m_player = (Player) FindObjectOfType(typeof(Player));
		m_ai = (AI[]) FindObjectsOfType(typeof(AI));
		
		m_player.gameObject.active = false;
		
		foreach (AI ai in m_ai)
		{
			ai.gameObject.active = false;
		}
	}
	
	// Public
	public float GetLoadedTime()
	{
		return m_loadedAt;
	}
	
	public float GetStartedTime()
	{
		return m_startedTime;
	}
	
	public LevelState GetState()
	{
		return m_state;
	}
	
	// Protected
	protected void BuildAiGraph()
	{
		// Links every unordered pair of path nodes when a capsule of radius AI.s_entityRadius
		// between them touches no collider outside layer 8, adding a cost-1 edge each way; ten
		// nodes take 45 checks.
		AiPathNode[] nodes = (AiPathNode[]) FindObjectsOfType(typeof(AiPathNode));
		
		for (int nodeIdxA = 0; nodeIdxA < nodes.Length ; ++nodeIdxA)
		{
			AiPathNode nodeA = nodes[nodeIdxA];
			for (int nodeIdxB = nodeIdxA + 1; nodeIdxB < nodes.Length ; ++nodeIdxB)
			{
				AiPathNode nodeB = nodes[nodeIdxB];
				
				Vector3 a = nodeA.transform.position;
				
				Vector3 b = nodeB.transform.position;
				
				if (!Physics.CheckCapsule(a, b, AI.s_entityRadius, ~(1 << 8)))
				{
					nodeA.AddConnectionTo(nodeB, 1.0f);
					nodeB.AddConnectionTo(nodeA, 1.0f);	
				}
			}
		}
	}
	
	protected void RequestStateChange(LevelState state)
	{
		m_nextState = state;
		m_stateRequestedAt = Time.time;
	}
}
