/*
 * Drives the game end to end through text commands: helpers pass each command to Launcher.Run and
 * join the text it returns, and tests search that text for labels, buttons and sound lines. Boot
 * restarts at the title, ToLevel clicks through to scene 1, Begin starts play and sets whether the
 * enemy may shoot, and Shoot waits for a chosen moment before aiming at the enemy. Tests then read
 * live objects through Engine.objects and FindObjectOfType, so with several of one kind a lookup
 * sees only one of them.
 */
using System;
using Object = UnityEngine.Object;
using System.Linq;
using UnityEngine;
using Xunit;

// Each job played through the start's scenes, frame step and commands.
public class GameTests
{
    /// <summary>
    /// Runs the commands in order and concatenates their outputs, so a Contains check on the result
    /// passes if any one command produced the text.
    /// </summary>
    static string Do(params string[] commands) { return string.Concat(commands.Select(Launcher.Run)); }

    /// <summary>
    /// Tests use the result directly as a bool, as in Assert.False(Find&lt;Player&gt;()), to check
    /// whether such a component still exists.
    /// </summary>
    static T Find<T>() where T : Component { return (T) Object.FindObjectOfType(typeof(T)); }

    /// <summary>
    /// Matches the exact name, so clones must be named with their " (Clone)" suffix; gives null
    /// when none matches.
    /// </summary>
    static GameObject Named(string name) { return Engine.objects.FirstOrDefault(g => g.name == name); }

    static GameInfo Game { get { return Find<GameInfo>(); } }

    static AudioSource Music
    {
        // The music track is the first AudioSource on the GameInfo object whose clip is set; First
        // throws if no source has a clip.
        get { return Game.GetComponents(typeof(AudioSource)).Cast<AudioSource>().First(a => a.clip); }
    }

    // The title's Play and the about button lead to the first level.
    static string ToLevel()
    {
        // Each 0.6 s wait gives the load started by the click before it time to finish before the
        // next command runs.
        Launcher.Boot();
        return Do("click Play", "wait 0.6", "click Onward", "wait 0.6");
    }

    /// <summary>
    /// Clicks Begin and returns the enemy with shooting on or off, so tests choose between an enemy
    /// that aims and fires and one that only closes in.
    /// </summary>
    static AI Begin(bool enemyShoots)
    {
        Do("click Begin", "wait 0.6");
        AI enemy = Find<AI>();
        enemy.m_canShoot = enemyShoots;
        return enemy;
    }

    static void Unlock(int levels)
    {
        // Sets each level in turn as current and unlocks the one after it, ending with levels - 1
        // as current; after Unlock(25), LoadNextLevel is expected to reach scene 26.
        for (int i = 0; i < levels; i++)
        {
            Game.SetCurrentLevel(i);
            Game.UnlockNextLevel();
        }
    }

    // Begins the level and fires at the enemy: far off while it stands aiming, or close up as it comes
    // to touch the player.
    static string Shoot(bool closeUp)
    {
        // For a close-up shot the enemy may not shoot, so it walks up to the player instead of
        // firing from range.
        AI enemy = Begin(!closeUp);
        Player p = Find<Player>();
        LineRenderer aiming = (LineRenderer) enemy.GetComponent(typeof(LineRenderer));
        // Waits in 0.05 s steps, at most 300 of them (15 s), until the enemy is within 2.5 units
        // or its aim line is shown.
        for (int i = 0; i < 300 && !(closeUp ? Vector3.Distance(enemy.transform.position, p.transform.position) < 2.5f : aiming.enabled); i++)
            Do("wait 0.05");
        Vector3 e = enemy.transform.position;
        // Invariant formatting keeps a dot as the decimal mark under any culture; the far shot
        // holds the aim longer, giving the cone more time to narrow.
        string screens = Do(FormattableString.Invariant($"aim {e.x} {e.z} {(closeUp ? 0.05 : 0.3)}"), "wait 0.5");
        // The shot must have hit: the enemy's object is no longer active.
        Assert.False(enemy.gameObject.active);
        return screens;
    }

    [Fact]
    public void TitlePlayAndAboutLoadTheFirstLevelAndQuitQuits()
    {
        string screen = ToLevel();
        Assert.Equal(1, Application.loadedLevel);
        Assert.Contains("label \"Level 1\"", screen);
        Assert.Contains("button \"Begin\"", screen);

        // A fresh boot returns to the title; Quit's output must end with a quit line and set
        // Engine.quit.
        Launcher.Boot();
        Assert.EndsWith("quit\n", Do("click Quit", "wait 0.6"));
        Assert.True(Engine.quit);
    }

    [Fact]
    public void ALevelWonUnlocksAndLoadsTheNext()
    {
        ToLevel();
        Shoot(false);
        Assert.True(Named("Award Level unlocked (Clone)").active);
        Assert.Equal(1, Game.GetMaxLevel());
        // After 2.5 s scene 1 is still loaded; only the next 0.6 s wait brings in scene 2 with its
        // Level 2 title.
        Do("wait 2.5");
        Assert.Equal(1, Application.loadedLevel);
        Assert.Contains("label \"Level 2\"", Do("wait 0.6"));
        Assert.Equal(2, Application.loadedLevel);
    }

    [Fact]
    public void ALevelLostOffersRetryAndExit()
    {
        ToLevel();
        Unlock(1);
        // Unlocking again from the same current level leaves the max at 1, so a repeated unlock is
        // not counted twice.
        Game.UnlockNextLevel();
        Assert.Equal(1, Game.GetMaxLevel());
        Begin(true);
        // A short Escape hold removes the player; the Defeat screen only appears after 3.5 s more.
        Do("hold Escape 0.1");
        Assert.False(Find<Player>());
        string screen = Do("wait 3.5");
        Assert.Contains("label \"Defeat\"", screen);
        Assert.Contains("button \"Exit\"", screen);
        Assert.Contains("label \"Level 1\"", Do("click Retry", "wait 0.6"));
        Assert.Equal(1, Application.loadedLevel);

        Begin(true);
        // Exit on the defeat screen loads scene 2 rather than repeating scene 1.
        Do("hold Escape 0.1", "wait 3.5", "click Exit", "wait 0.6");
        Assert.Equal(2, Application.loadedLevel);
    }

    [Fact]
    public void ThePlayerMovesEasingInAndFiresOneOwnBulletInsideTheCone()
    {
        ToLevel();
        Do("click Begin");
        Player p = Find<Player>();
        float[] steps = new float[3];
        // Three equal W holds must each move the player further than the one before, with x
        // unchanged, showing the ease-in; the third covers 1.5 units in 0.25 s, that is 6 units
        // per second.
        for (int i = 0; i < 3; i++)
        {
            Vector3 before = p.transform.position;
            Do("hold W 0.25");
            Vector3 d = p.transform.position - before;
            Assert.Equal(0, d.x);
            steps[i] = d.z;
        }
        Assert.True(0 < steps[0] && steps[0] < steps[1] && steps[1] < steps[2], string.Join(" ", steps));
        Assert.Equal(1.5f, steps[2], 2);

        // Aim takes only x and z, so the target is placed at the player's height of 1; one frame's
        // wait must yield exactly one bullet.
        Vector3 aim = new Vector3(4, 1, -3);
        Do("aim 4 -3 0.25", "wait 0.0167");
        Bullet[] bullets = (Bullet[]) Object.FindObjectsOfType(typeof(Bullet));
        Assert.Single(bullets);
        Assert.True(p.gameObject.active);
        // Held for half the resolve time: the cone has narrowed from 4 to 2.25 degrees.
        Assert.InRange(Vector3.Angle(bullets[0].rigidbody.velocity, aim - p.transform.position), 0, 1.13f);

        // The reload material's _Cutoff is near 1 just after firing, about half after 0.25 s and 0
        // after 0.5 s.
        Material reload = ((Renderer) p.GetComponentInChildren(typeof(MeshRenderer))).material;
        Assert.InRange(reload.GetFloat("_Cutoff"), 0.9f, 1);
        Do("wait 0.25");
        Assert.InRange(reload.GetFloat("_Cutoff"), 0.4f, 0.5f);
        Do("wait 0.25");
        Assert.Equal(0, reload.GetFloat("_Cutoff"));
    }

    [Fact]
    public void AnEnemyPathsAroundTheWallToTouchThePlayer()
    {
        ToLevel();
        AI enemy = Begin(false);
        Player p = Find<Player>();
        // The wall spans x -3 to 3, so an enemy that gets wider than 3 in x has gone round it; the
        // loop runs at most 20 s, until the player is deactivated.
        float widest = 0;
        for (int i = 0; i < 200 && p.gameObject.active; i++)
        {
            Do("wait 0.1");
            widest = Math.Max(widest, Math.Abs(enemy.transform.position.x));
        }
        Assert.False(p.gameObject.active);
        Assert.True(widest > 3, "widest " + widest);
        Assert.InRange(Vector3.Distance(enemy.transform.position, p.transform.position), 0, 0.5f);
    }

    [Fact]
    public void AnEnemyInSightHaltsAimsAndShootsThePlayer()
    {
        ToLevel();
        AI enemy = Begin(true);
        Player p = Find<Player>();
        LineRenderer aimLine = (LineRenderer) enemy.GetComponent(typeof(LineRenderer));
        for (int i = 0; i < 300 && !aimLine.enabled; i++)
            Do("wait 0.05");
        // Where aiming began: the enemy must stay exactly there until its bullet exists.
        Vector3 aimedFrom = enemy.transform.position;
        string screens = "";
        for (int i = 0; i < 100 && !Find<Bullet>(); i++)
            screens += Do("wait 0.05");
        Assert.Equal(aimedFrom, enemy.transform.position);
        Assert.Contains("Enemy: play one shot enemy shot", screens);
        Do("wait 0.5");
        Assert.False(p.gameObject.active);
        // The kill came from range, more than 5 units apart, not from a touch.
        Assert.True(Vector3.Distance(enemy.transform.position, p.transform.position) > 5);
    }

    [Fact]
    public void BulletsKillWithAwardsByDistanceAndStopAtWalls()
    {
        ToLevel();
        Shoot(false);
        GameObject award = Named("Award Long shot! (Clone)");
        Assert.NotNull(award);
        Assert.Null(Named("Award Point blank! (Clone)"));
        // Last draw of the award text; a later draw must be higher on screen and fainter.
        GUI.Record first = GUI.drawn.Last(d => d.text == "Long shot!");
        Do("aim 0 -2 0.1");
        Assert.True(Find<Bullet>());
        Do("wait 0.4");
        Assert.False(Find<Bullet>());
        GUI.Record later = GUI.drawn.Last(d => d.text == "Long shot!");
        Assert.True(later.rect.y < first.rect.y && later.color.a < first.color.a);
        Do("wait 1.5");
        // 1.5 s later the award object is destroyed, so the saved reference tests false.
        Assert.False(award);

        ToLevel();
        Assert.Contains("GameInfo (Clone): play one shot enemy death", Shoot(true));
        Assert.NotNull(Named("Award Point blank! (Clone)"));
        // A further CheckAward(6, Vector3.zero) call must leave one award whose name starts with
        // "Award P" and add no long-shot award.
        Game.CheckAward(6, Vector3.zero);
        Assert.Single(Engine.objects, g => g.name.StartsWith("Award P"));
        Assert.Null(Named("Award Long shot! (Clone)"));
    }

    [Fact]
    public void MusicDucksAtDeathAndFadesBeforeTheBoss()
    {
        ToLevel();
        Begin(true);
        // Dying after 2 s of play ducks the music to between 0.2 and 0.25; 2 s later it is back at
        // 1.
        Do("wait 2", "hold Escape 0.05");
        Assert.InRange(Music.volume, 0.2f, 0.25f);
        Do("wait 2");
        Assert.Equal(1, Music.volume);

        ToLevel();
        // Scene 26 comes just before the boss scene 27; winning it gives the Boss time award, and
        // the music falls to between 0.3 and 0.7 after 1.5 s and to 0 after 3 s.
        Unlock(25);
        Game.LoadNextLevel();
        Do("wait 0.1");
        Assert.Equal(26, Application.loadedLevel);
        Shoot(false);
        Assert.NotNull(Named("Award Boss time (Clone)"));
        Do("wait 1.5");
        Assert.InRange(Music.volume, 0.3f, 0.7f);
        Do("wait 1.5");
        Assert.Equal(0, Music.volume);
    }

    [Fact]
    public void TheBossTauntsFightsAndGivesWayToTheVictoryScreen()
    {
        ToLevel();
        Unlock(26);
        Game.LoadNextLevel();
        Do("wait 0.1", "click Begin");
        // Length of the latest drawn text starting with CIRQUE; it must grow by more than 15
        // characters in 0.5 s as the taunt is typed out.
        Func<int> typed = () => GUI.drawn.Last(d => d.text.StartsWith("CIRQUE")).text.Length;
        Do("wait 1.8");
        int first = typed();
        string screen = Do("wait 0.5");
        Assert.Contains("button \"Bring it on\"", screen);
        Assert.True(0 < first && first + 15 < typed(), first + " " + typed());
        Assert.Contains("play boss music", Do("click Bring it on", "wait 0.1"));
        Assert.True(Find<Player>());
        // The boss holds fire at first and may shoot 3 s after the fight begins.
        Assert.False(Find<AI>().m_canShoot);
        Do("wait 3");
        Assert.True(Find<AI>().m_canShoot);

        // A retry skips the taunt.
        Do("hold Escape 0.05", "wait 3.5", "click Retry", "wait 0.6");
        Assert.Equal(27, Application.loadedLevel);
        Assert.DoesNotContain("Bring it on", Do("wait 0.1"));
        Assert.True(Find<Player>());

        // One hit to each AI ends the fight; within a 0.05 s wait the boss music stops and the
        // boss's emitter stops and is deactivated.
        foreach (AI ai in (AI[]) Object.FindObjectsOfType(typeof(AI)))
            ai.TakeHit();
        ParticleEmitter emitter = (ParticleEmitter) Named("Boss").GetComponent(typeof(ParticleEmitter));
        Assert.Contains("stop boss music", Do("wait 0.05"));
        Assert.False(emitter.emit);
        Assert.False(emitter.gameObject.active);
        Assert.NotNull(Named("Boss death (Clone)"));
        Assert.NotNull(Named("Award You win (Clone)"));
        // 8.2 s later the game is back in scene 0, showing Victory with its sound.
        screen = Do("wait 8.2");
        Assert.Equal(0, Application.loadedLevel);
        Assert.Contains("label \"Victory\"", screen);
        Assert.Contains("Shell: play victory", screen);
        Do("click The end");
        Assert.True(Engine.quit);

        // Quit is cleared by hand and scene 0 loaded directly to show that the title's Play button
        // returns.
        Engine.quit = false;
        Application.LoadLevel(0);
        Assert.Contains("button \"Play\"", Do("wait 0.1"));
    }
}
