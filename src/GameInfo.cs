/*
 * Holds game-wide state across scene loads: level progress, effect and music audio, and award
 * spawning. m_currentLevel is the level being played and m_maxLevel the highest unlocked.
 * UnlockNextLevel advances only when they match, and LoadNextLevel loads the level at index
 * m_maxLevel. Update sets the music volume each frame, with ducking taking priority over the
 * fade-out.
 */
using UnityEngine;

public class GameInfo : MonoBehaviour
{
    public string[] m_levels;

    public Award m_awardPointBlank;
    public Award m_awardLongShot;
    public Award m_awardUnlock;
    public Award m_awardBossTime;
    public Award m_awardWinGame;

    public AudioClip[] m_menuSounds;

    public float m_duckDuration;
    public float m_duckMinVolume;
    public float m_duckExponent;

    public float m_fadeDuration;

    public AudioClip m_bossMusic;

    private int m_currentLevel;
    private int m_maxLevel;

    private AudioSource m_audioSource;
    private AudioSource m_musicSource;
    
    private float m_duckTime;

    private bool m_hasDoneVictory;

    private bool m_doFadeOut;
    private float m_fadeStartTime;

    private bool m_startedBoss;


    void Start ()
    {
        DontDestroyOnLoad(this);

        // A clip-less AudioSource becomes the effects source, and one with a clip becomes music.
        // If there are several of either kind, the last one found wins.
        Component[] audioSourceArray = GetComponents(typeof(AudioSource));
        foreach (AudioSource audioSource in audioSourceArray)
        {
            if (audioSource.clip == null)
            {
                m_audioSource = audioSource;
            }
            else
            {
                m_musicSource = audioSource;
            }
        }
    }


    void Update ()
    {
        if (m_musicSource)
        {
            // While ducking, the volume rises from m_duckMinVolume to 1 over m_duckDuration,
            // shaped by the exponent. With a minimum of 0.2, an exponent of 2 and the halfway
            // point reached, the volume is 0.2 + 0.8 × 0.25 = 0.4.
            float duckAmount = Time.time - m_duckTime;
            if (duckAmount <= m_duckDuration)
            {
                float duckRatio = Mathf.Clamp(duckAmount/m_duckDuration, 0.0f, 1.0f);
                m_musicSource.volume = m_duckMinVolume + (1.0f - m_duckMinVolume)*Mathf.Pow(duckRatio, m_duckExponent);
            }
            else if (m_doFadeOut)
            {
                // The fade-out started by UnlockNextLevel drops the volume linearly to 0 and holds
                // it there.
                float fadeRatio = Mathf.Clamp((Time.time - m_fadeStartTime) / m_fadeDuration, 0.0f, 1.0f);
                m_musicSource.volume = 1.0f - fadeRatio;
            }
            else
            {
                m_musicSource.volume = 1.0f;
            }
        }
    }

    public void CheckAward (float killDist, Vector3 position)
    {
        // A kill under 3 units gets one award and a kill over 9 gets another; distances in between
        // get none.
        if (killDist < 3.0f)
        {
            Instantiate(m_awardPointBlank, position, Quaternion.identity);
        }
        else if (killDist > 9.0f)
        {
            Instantiate(m_awardLongShot, position, Quaternion.identity);
        }
    }

    public void DuckMusic ()
    {
        m_duckTime = Time.time;
    }

    public void FlagVictoryComplete ()
    {
        m_hasDoneVictory = true;
    }

    public int GetFinalLevel ()
    {
        return 27;
    }


    public string[] GetLevelList ()
    {
        return m_levels;
    }


    public int GetMaxLevel ()
    {
        return m_maxLevel;
    }


    public bool HasDoneVictory ()
    {
        return m_hasDoneVictory;
    }


    public bool IsBossStarted ()
    {
        return m_startedBoss;
    }


    public bool IsReadyToUnlock ()
    {
        // True only while playing the newest unlocked level.
        return m_currentLevel == m_maxLevel;
    }

    public void LoadNextLevel ()
    {
        // Once m_maxLevel reaches GetFinalLevel's value, scene index 0 is loaded instead.
        if (m_maxLevel < GetFinalLevel())
        {
            m_currentLevel = m_maxLevel;
            Application.LoadLevel(m_levels[m_maxLevel]);
        }
        else
        {
            Application.LoadLevel(0);
        }
    }


    public void NotifyBossStarted ()
    {
        m_startedBoss = true;
    }


    public void PlayMenuSound ()
    {
        // The integer Random.Range excludes its upper bound, so any clip in the array can be
        // picked.
        m_audioSource.PlayOneShot(m_menuSounds[Random.Range(0, m_menuSounds.Length)]);
    }


    public void PlaySound (AudioClip clip)
    {
        m_audioSource.PlayOneShot(clip);
    }


    public void ResetProgress ()
    {
        m_currentLevel = 0;
        m_maxLevel = 0;
    }


    public void SetCurrentLevel (int level)
    {
        m_currentLevel = level;
    }

    public void StartBossMusic ()
    {
        // Clears the fade-out so that Update returns the boss music to full volume.
        m_doFadeOut = false;
        m_musicSource.clip = m_bossMusic;
        m_musicSource.volume = 1.0f;
        m_musicSource.Play();
    }

    public void StopBossMusic ()
    {
        m_musicSource.Stop();
    }

    public void UnlockNextLevel ()
    {
        // Replaying an older level unlocks nothing.
        if (m_currentLevel == m_maxLevel)
        {
            m_maxLevel++;

            Player player = (Player) FindObjectOfType(typeof(Player));
            // Without a player the counter still advances, but no award spawns and no fade starts.
            // Awards appear 2.5 units along +z from the player.
            if (player)
            {
                if (m_maxLevel == GetFinalLevel())
                {
                    Instantiate(m_awardWinGame, player.transform.position + new Vector3(0.0f, 0.0f, 2.5f), Quaternion.identity);
                }
                else if (m_maxLevel == 26)
                {
                    Instantiate(m_awardBossTime, player.transform.position + new Vector3(0.0f, 0.0f, 2.5f), Quaternion.identity);
                    m_doFadeOut = true;
                    m_fadeStartTime = Time.time;
                }
                else
                {
                    Instantiate(m_awardUnlock, player.transform.position + new Vector3(0.0f, 0.0f, 2.5f), Quaternion.identity);
                }
            }
        }
    }
}
