// The game's scenes, laid out in code as blank placeholders in build order: the title, 26 levels that share
// one layout, and the boss level. Each holds the components and inspector values that the scripts read.
using UnityEngine;

public static class Scenes
{
    public const int k_levelCount = 27;

    public static void Register()
    {
        Engine.AddScene("Title", Title);
        for (int i = 1; i < k_levelCount; i++)
        {
            int n = i;
            Engine.AddScene(LevelName(n), () => Level(n));
        }
        Engine.AddScene(LevelName(k_levelCount), Boss);
    }

    static string LevelName(int n) { return n == k_levelCount ? "Boss" : "Level" + n.ToString("00"); }

    static T Add<T>(GameObject g) where T : Component { return (T) g.AddComponent(typeof(T)); }

    static GameObject Make(string name, float x, float z)
    {
        GameObject g = new GameObject(name);
        g.transform.position = new Vector3(x, 1, z);
        return g;
    }

    static GameObject Prefab(string name)
    {
        GameObject g = new GameObject(name);
        Engine.Prefab(g);
        return g;
    }

    static AudioClip Clip(string name) { return new AudioClip { name = name }; }

    static void MakeCamera()
    {
        Add<Camera>(new GameObject("Main Camera")).transform.position = new Vector3(0, 20, 0);
    }

    static void Title()
    {
        MakeCamera();
        GameObject g = new GameObject("Shell");
        Shell s = Add<Shell>(g);
        s.m_gameInfoPrefab = GameInfoPrefab();
        s.m_skin = new GUISkin();
        s.m_titleString = "Top-down shooter";
        s.m_subtitleString = "The last triangle";
        s.m_aboutTitleString = "The story";
        s.m_aboutSubtitleString = "So far";
        s.m_playString = "Play";
        s.m_quitString = "Quit";
        s.m_aboutButtonString = "Onward";
        s.m_victoryString = "Victory";
        s.m_victoryCaption = "The world is free";
        s.m_victoryButtonString = "The end";
        s.m_titleRect = new Rect(400, 100, 360, 60);
        s.m_subtitleRect = new Rect(400, 170, 360, 40);
        s.m_aboutBoxRect = new Rect(200, 230, 560, 200);
        s.m_playRect = new Rect(600, 440, 160, 40);
        s.m_quitRect = new Rect(600, 490, 160, 40);
        s.m_aboutButtonRect = new Rect(600, 490, 160, 40);
        s.m_versionRect = new Rect(600, 550, 160, 30);
        Add<AudioSource>(g).clip = Clip("victory");
    }

    static GameInfo GameInfoPrefab()
    {
        GameObject g = Prefab("GameInfo");
        GameInfo gi = Add<GameInfo>(g);
        gi.m_levels = new string[k_levelCount];
        for (int i = 0; i < k_levelCount; i++)
            gi.m_levels[i] = LevelName(i + 1);
        gi.m_awardPointBlank = MakeAward("Point blank!");
        gi.m_awardLongShot = MakeAward("Long shot!");
        gi.m_awardUnlock = MakeAward("Level unlocked");
        gi.m_awardBossTime = MakeAward("Boss time");
        gi.m_awardWinGame = MakeAward("You win");
        gi.m_menuSounds = new AudioClip[] { Clip("menu 1"), Clip("menu 2") };
        gi.m_duckDuration = 2;
        gi.m_duckMinVolume = 0.2f;
        gi.m_duckExponent = 2;
        gi.m_fadeDuration = 3;
        gi.m_bossMusic = Clip("boss music");
        Add<AudioSource>(g);
        Add<AudioSource>(g).clip = Clip("music");
        return gi;
    }

    static Award MakeAward(string text)
    {
        Award a = Add<Award>(Prefab("Award " + text));
        a.m_skin = new GUISkin();
        a.m_width = 200;
        a.m_height = 40;
        a.m_driftDistance = 60;
        a.m_duration = 2;
        a.m_text = text;
        return a;
    }

    static void Texts(LevelInfo li, string title)
    {
        li.m_skin = new GUISkin();
        li.m_title = title;
        li.m_subtitle = "Clear the shapes";
        li.m_titleRect = new Rect(400, 100, 360, 60);
        li.m_subtitleRect = new Rect(400, 170, 360, 40);
        li.m_buttonRect = new Rect(600, 440, 160, 40);
        li.m_button2Rect = new Rect(600, 490, 160, 40);
    }

    // Characters and bullets are on layer 8, so they block no sight line; the reload shows on a child.
    static GameObject Character(string name, float x, float z)
    {
        GameObject g = Make(name, x, z);
        g.layer = 8;
        Add<CharacterController>(g).radius = AI.s_entityRadius;
        Add<LineRenderer>(g).enabled = false;
        Add<AudioSource>(g);
        GameObject reload = Make(name + " reload", x, z);
        reload.transform.parent = g.transform;
        Add<MeshRenderer>(reload);
        return g;
    }

    static Bullet BulletPrefab()
    {
        GameObject g = Prefab("Bullet");
        g.layer = 8;
        Bullet b = Add<Bullet>(g);
        b.m_speed = 30;
        Add<Rigidbody>(g);
        SphereCollider c = Add<SphereCollider>(g);
        c.radius = 0.1f;
        c.isTrigger = true;
        return b;
    }

    static Player MakePlayer(GameObject g, Bullet bullet)
    {
        Player p = Add<Player>(g);
        p.m_moveSpeed = 6;
        p.m_rotateSpeed = 720;
        p.m_aimConeStart = 4;
        p.m_aimConeEnd = 0.5f;
        p.m_aimResolveTime = 0.5f;
        p.m_bulletPrefab = bullet;
        p.m_reloadTime = 0.5f;
        p.m_deathFx = Prefab("Player death");
        p.m_shootSounds = new AudioClip[] { Clip("player shot") };
        p.m_deathSound = Clip("player death");
        return p;
    }

    static AI MakeEnemy(float x, float z, Bullet bullet)
    {
        GameObject g = Character("Enemy", x, z);
        AiPathFinder finder = Add<AiPathFinder>(g);
        finder.m_showPath = true;
        AI ai = Add<AI>(g);
        ai.m_moveSpeed = 2;
        ai.m_deathFx = Prefab("Enemy death");
        ai.m_bulletPrefab = bullet;
        ai.m_reloadTime = 1;
        ai.m_aimConeStart = 30;
        ai.m_aimConeEnd = 0;
        ai.m_aimResolveTime = 1;
        ai.m_minShootT = 0.9f;
        ai.m_maxShootT = 1;
        ai.m_retargetT = 0.5f;
        ai.m_repathTime = 1;
        ai.m_pathNodeRadius = 0.3f;
        ai.m_bulletRadius = 0.1f;
        ai.m_shootSounds = new AudioClip[] { Clip("enemy shot") };
        ai.m_deathSound = Clip("enemy death");
        return ai;
    }

    // The enemy starts behind a wall and paths around it through the nodes at its ends.
    static void Level(int n)
    {
        MakeCamera();
        Texts(Add<LevelInfo>(new GameObject("Level")), "Level " + n);
        Bullet bullet = BulletPrefab();
        MakePlayer(Character("Player", 0, -8), bullet);
        MakeEnemy(0, 6, bullet);
        Add<BoxCollider>(Make("Wall", 0, 0)).size = new Vector3(6, 2, 1);
        foreach (float x in new float[] { -5, 5 })
            foreach (float z in new float[] { 3, -3 })
                Add<AiPathNode>(Make("Node", x, z));
    }

    static void Boss()
    {
        MakeCamera();
        BossLevelInfo bli = Add<BossLevelInfo>(new GameObject("Level"));
        Texts(bli, "Cirque");
        Bullet bullet = BulletPrefab();
        GameObject player = Character("Player", 0, 0);
        Engine.Prefab(player);
        bli.m_playerPrefab = MakePlayer(player, bullet);
        bli.m_playerPosition = new Vector3(0, 1, -8);
        bli.m_bossIntroDelay = 1;
        bli.m_bossTextRect = new Rect(40, 200, 500, 200);
        bli.m_bossButtonRect = new Rect(600, 540, 160, 40);
        bli.m_bossButtonString = "Bring it on";
        bli.m_bossTextColor = Color.red;
        bli.m_bossTextCharsPerSec = 40;
        bli.m_aiUnlockDelay = 3;
        GameObject boss = Make("Boss", 0, 5);
        BossBehaviour bb = Add<BossBehaviour>(boss);
        bb.m_rotationSpeed = 90;
        bb.m_deathFx = Prefab("Boss death");
        Add<ParticleEmitter>(boss);
        foreach (float x in new float[] { -6, 6 })
            foreach (float z in new float[] { 2, 8 })
                MakeEnemy(x, z, bullet).m_canShoot = false;
    }
}
