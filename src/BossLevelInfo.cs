/*
 * Runs a boss level as a state machine driven mostly from OnGUI: white fades between states, the
 * title menu, a typed-out boss speech with a button, and the defeat menu. Start deactivates every
 * AI until Begin is pressed, unless GameInfo already reports the boss started, in which case the
 * level jumps straight to Playing. The player is not in the scene at load; it is instantiated from
 * m_playerPrefab when the boss intro ends. Update then grows the player in, enables AI shooting
 * after a delay and watches for defeat. RequestVictory is the public entry that moves the level
 * into DelayVictory.
 */
using UnityEngine;

public class BossLevelInfo : LevelInfo
{
    public Player m_playerPrefab;
    public Vector3 m_playerPosition;
    
    /// <summary>
    /// Seconds after the Playing fade-in finishes before the boss speech starts typing out.
    /// </summary>
    public float m_bossIntroDelay;
    
    public Rect m_bossTextRect;
    public Rect m_bossButtonRect;
    public string m_bossButtonString;
    public Color m_bossTextColor;
    /// <summary>
    /// Characters of m_bossText revealed per second once the intro delay has passed.
    /// </summary>
    public float m_bossTextCharsPerSec;
    
    /// <summary>
    /// Seconds after the player spawns before every AI found gets m_canShoot set.
    /// </summary>
    public float m_aiUnlockDelay;

    /// <summary>
    /// Set once the player has been spawned, so the intro branch in OnGUI does not run again.
    /// </summary>
    private bool m_bossIntroDone;
    private float m_playerSpawnedAt;
    
    private bool m_aiUnlocked;
    
    /// <summary>
    /// Revealed a prefix at a time with Substring in OnGUI, so its Length caps the reveal.
    /// </summary>
    private string m_bossText =
    "CIRQUE:\n\n" +
    "You've come far, little Tri. But the evil shapes\n" +
    "are the rightful owners of this land, not the\n" +
    "triangle clan.\n\n" +
    "Your journey ends here!";


    void OnGUI ()
    {
        GUI.skin = m_skin;
        GUIStyle styleRight = m_skin.GetStyle("Title_AlignRight");
        GUIStyle styleCaptionRight = m_skin.GetStyle("Caption_AlignRight");
        GUIStyle styleTextRight = m_skin.GetStyle("Text_AlignRight");

        // Outside the three playing states, a pending change fades a full-screen white box out
        // with alpha 1 - t², then commits m_nextState when t reaches 1. For example, with a
        // 2-second duration and 1 second elapsed, t is 0.5 and alpha is 0.75. With nothing
        // pending, a plain backdrop box is drawn instead.
        if (m_state != LevelState.Playing &&
            m_state != LevelState.DelayVictory &&
            m_state != LevelState.DelayDefeat)
        {
            if (m_nextState != LevelState.NoState)
            {
                float lerp = (Time.time - m_stateRequestedAt) / m_stateChangeDuration;
                lerp = Mathf.Clamp(lerp, 0.0f, 1.0f);
                Color fadeColor = new Color(1.0f, 1.0f, 1.0f, 1.0f-lerp*lerp);
                GUI.color = fadeColor;
                Rect whiteRect = new Rect(0, 0, Screen.width, Screen.height);
                GUI.Box(whiteRect, "");
                GUI.color = Color.white;
                if (lerp >= 1.0f)
                {
                    m_state = m_nextState;
                    m_nextState = LevelState.NoState;
                }
            }
            else
            {
                Rect backgroundRect = new Rect(0, 0, Screen.width, Screen.height);
                GUI.Box(backgroundRect, "");
            }
        }
        else if (m_state == LevelState.DelayVictory &&
                 m_nextState == LevelState.ExitLevel)
        {
            float lerp = (Time.time - m_stateRequestedAt) / m_stateChangeDuration;
            lerp = Mathf.Clamp(lerp, 0.0f, 1.0f);
            Color fadeColor = new Color(1.0f, 1.0f, 1.0f, lerp);
            GUI.color = fadeColor;
            Rect whiteRect = new Rect(0, 0, Screen.width, Screen.height);
            GUI.Box(whiteRect, "");
            GUI.color = Color.white;
            if (lerp >= 1.0f)
            {
                m_state = m_nextState;
                m_nextState = LevelState.NoState;
            }
        }
        else if (m_nextState != LevelState.NoState)
        {
            // hurry up and reach new state
            float lerp = (Time.time - m_stateRequestedAt) / m_stateChangeDuration;
            lerp = Mathf.Clamp(lerp, 0.0f, 1.0f);
            Color fadeColor = new Color(1.0f, 1.0f, 1.0f, lerp*lerp);
            GUI.color = fadeColor;
            Rect whiteRect = new Rect(0, 0, Screen.width, Screen.height);
            GUI.Box(whiteRect, "");
            GUI.color = Color.white;
            if (lerp >= 1.0f)
            {
                m_state = m_nextState;
                m_nextState = LevelState.NoState;
            }
        }

        // A state committed by the fades above is handled in this same pass.
        switch (m_state)
        {
        case LevelState.Intro:
            // The menu appears only when no change is pending, so Begin cannot be pressed again
            // mid-fade.
            if (m_nextState == LevelState.NoState)
            {
                GUI.Label(m_titleRect, m_title, styleRight);
                GUI.Label(m_subtitleRect, m_subtitle, styleCaptionRight);
                if (GUI.Button(m_buttonRect, "Begin", styleTextRight))
                {
                    // Reactivates the AI objects that Start switched off.
                    foreach (AI ai in m_ai)
                    {
                        ai.gameObject.active = true;
                    }
                    GameInfo game = (GameInfo) FindObjectOfType(typeof(GameInfo));
                    if (game)
                    {
                        game.PlayMenuSound();
                    }
                    // Anchors the boss speech timer in the Playing case.
                    m_startedTime = Time.time;
                    RequestStateChange(LevelState.Playing);
                }
            }
            break;
            
        case LevelState.Playing:
            // If GameInfo already flags the boss as started, the player spawns on the first
            // Playing pass and the speech is skipped.
            if (!m_bossIntroDone)
            {
                GameInfo game = (GameInfo) FindObjectOfType(typeof(GameInfo));
                if (game && game.IsBossStarted())
                {
                    m_bossIntroDone = true;
                    m_player = (Player) Instantiate(m_playerPrefab, m_playerPosition, Quaternion.identity);
                    m_playerSpawnedAt = Time.time;
                }
                else
                {
                    // Subtracting the fade duration makes the timer count from the end of the
                    // fade-in. For example, with a start at 10 s, a 1 s fade, a 2 s delay and the
                    // time now at 14 s, bossTextSec is 3, which becomes 1 after the delay is taken
                    // off, so 20 chars/s shows 20 characters.
                    float bossTextSec = Time.time - m_startedTime - m_stateChangeDuration;
                    if (bossTextSec >= m_bossIntroDelay)
                    {
                        bossTextSec -= m_bossIntroDelay;
                        // Saves GUI.color so that the tint applies only to the speech label.
                        Color restore = GUI.color;
                        GUI.color = m_bossTextColor;
                        // Min keeps the Substring length in range, and the int cast truncates
                        // partial characters.
                        float numChars = Mathf.Min(m_bossTextCharsPerSec*bossTextSec, m_bossText.Length);
                        GUI.Label(m_bossTextRect, m_bossText.Substring(0, (int) numChars), m_skin.GetStyle("Caption_AlignLeft"));
                        GUI.color = restore;
                        if (GUI.Button(m_bossButtonRect, m_bossButtonString, m_skin.GetStyle("Text_AlignRight")))
                        {
                            // Notifying GameInfo before spawning makes the flag survive a retry
                            // reload, which then skips the speech.
                            m_bossIntroDone = true;
                            if (game)
                                game.NotifyBossStarted();
                            m_player = (Player) Instantiate(m_playerPrefab, m_playerPosition, Quaternion.identity);
                            m_playerSpawnedAt = Time.time;
                            if (game)
                                game.StartBossMusic();
                        }
                    }
                }
            }
            break;
            
        case LevelState.DelayVictory:
            // Waits the endgame delay plus one fade duration after the request before moving on.
            if (Time.time - m_stateRequestedAt > m_endgameDelayTime + m_stateChangeDuration)
            {
                // Set before the request so that the exit fade branch at the top of OnGUI
                // stretches over 5 seconds.
                m_stateChangeDuration = 5.0f;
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
            Rect blackRect = new Rect(0, 0, Screen.width, Screen.height);
            GUI.Box(blackRect, "");

            GUI.Label(m_titleRect, "Defeat", styleRight);
            GUI.Label(m_subtitleRect, "Care to TRI again?", styleCaptionRight);
        
            if (GUI.Button(m_buttonRect, "Retry", styleTextRight))
            {
                // play sound
                GameInfo gameInfo = (GameInfo) FindObjectOfType(typeof(GameInfo));
                if (gameInfo)
                    gameInfo.PlayMenuSound();
                
                RequestStateChange(LevelState.RetryLevel);
            }
            if (GUI.Button(m_button2Rect, "Exit", styleTextRight))
            {
                // play sound
                GameInfo gameInfo = (GameInfo) FindObjectOfType(typeof(GameInfo));
                if (gameInfo)
                    gameInfo.PlayMenuSound();
                
                RequestStateChange(LevelState.ExitLevel);
            }
            break;
            
        // Hands level progression to GameInfo.
        case LevelState.ExitLevel:
            GameInfo gameInfo2 = (GameInfo) FindObjectOfType(typeof(GameInfo));
            if (gameInfo2)
                gameInfo2.LoadNextLevel();
            break;
            
        case LevelState.RetryLevel:
            // Reloads the current scene. GameInfo persists across loads, so its boss-started flag
            // carries into the reload.
            Application.LoadLevel(Application.loadedLevel);
            break;
        }

        // Fades in from white over m_introFadeTime since load. It is drawn after the menu so that
        // it covers it.
        if (m_state == LevelState.Intro)
        {
            float lerp = (Time.time - m_loadedAt) / m_introFadeTime;
            lerp = Mathf.Clamp(lerp, 0.0f, 1.0f);
            Color fadeColor = new Color(1.0f, 1.0f, 1.0f, 1.0f-lerp*lerp);
            GUI.color = fadeColor;
            Rect whiteRect = new Rect(0, 0, Screen.width, Screen.height);
            GUI.Box(whiteRect, "");
            GUI.color = Color.white;
        }

        // The retry fade uses m_introFadeTime rather than m_stateChangeDuration and is drawn over
        // everything else.
        if (m_nextState == LevelState.RetryLevel)
        {
            float lerp = (Time.time - m_stateRequestedAt) / m_introFadeTime;
            lerp = Mathf.Clamp(lerp, 0.0f, 1.0f);
            Color fadeColor = new Color(1.0f, 1.0f, 1.0f, lerp*lerp);
            GUI.color = fadeColor;
            Rect whiteRect = new Rect(0, 0, Screen.width, Screen.height);
            GUI.Box(whiteRect, "");
            GUI.color = Color.white;
        }
    }

    /// <summary>
    /// Only the Playing state does any per-frame work.
    /// </summary>
    void Update ()
    {
        switch (m_state)
        {
        case LevelState.Playing:
            // Nothing runs until OnGUI has spawned the player.
            if (!m_player)
                break;

            // Runs once, guarded by m_aiUnlocked, after m_aiUnlockDelay has passed since the
            // spawn.
            if (!m_aiUnlocked && Time.time - m_playerSpawnedAt > m_aiUnlockDelay)
            {
                AI[] aiArray = (AI[]) FindObjectsOfType(typeof(AI));
                foreach (AI ai in aiArray)
                {
                    ai.m_canShoot = true;
                }
                m_aiUnlocked = true;
            }

            // For the first 0.5 s the scale lerps from (50,1,50) to (1,1,1). At 0.25 s, t is 0.5
            // and the scale is (25.5,1,25.5). After that it is pinned at 1.
            if (Time.time - m_playerSpawnedAt <= 0.5f)
            {
                float interpEaseIn = (Mathf.Clamp((Time.time - m_playerSpawnedAt)/0.5f, 0.0f, 1.0f));
                Vector3 normalScale = new Vector3(1, 1, 1);
                Vector3 bigScale = new Vector3(50, 1, 50);
                m_player.transform.localScale = Vector3.Lerp(bigScale, normalScale, interpEaseIn);
            }
            else
            {
                m_player.transform.localScale = new Vector3(1, 1, 1);
            }

            // An inactive player switches the state directly to DelayDefeat with no fade, stamping
            // m_stateRequestedAt so the DelayDefeat wait in OnGUI counts from here.
            if (!m_player.gameObject.active && m_nextState != LevelState.DelayDefeat)
            {
                m_state = LevelState.DelayDefeat;
                m_stateRequestedAt = Time.time;
                break;
            }

            // Escape applies a hit to the player, but only while no transition is pending.
            if (m_nextState == LevelState.NoState && Input.GetKeyDown(KeyCode.Escape))
            {
                Player player = (Player) FindObjectOfType(typeof(Player));
                player.TakeHit();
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
        // m_loadedAt drives the intro fade in OnGUI.
        m_loadedAt = Time.time;
        m_nextState = LevelState.NoState;
        
        BuildAiGraph();

        // Keeps the AI list for the Begin button and deactivates each AI so it stays inert during
        // the intro.
        m_ai = (AI[]) FindObjectsOfType(typeof(AI));
        foreach (AI ai in m_ai)
        {
            ai.gameObject.active = false;
        }

        GameInfo game = (GameInfo) FindObjectOfType(typeof(GameInfo));
        // On a reload after the boss started, the intro is skipped. Because m_bossIntroDone is
        // still false, OnGUI spawns the player on its first Playing pass.
        if (game && game.IsBossStarted())
        {
            m_state = LevelState.Playing;
            foreach (AI ai in m_ai)
            {
                ai.gameObject.active = true;
            }
            m_startedTime = Time.time;
        }
    }


    public void RequestVictory ()
    {
        // Sets the state directly and stamps the time that the DelayVictory wait measures from.
        m_state = LevelState.DelayVictory;
        m_stateRequestedAt = Time.time;

        GameInfo game = (GameInfo) FindObjectOfType(typeof(GameInfo));
        if (game)
        {
            game.UnlockNextLevel();
            game.StopBossMusic();
        }
    }
}
