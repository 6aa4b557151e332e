/*
 * Drives one enemy while the level state is Playing: every frame it may walk toward the player
 * along a route from the AiPathFinder on the same object, then runs the aiming logic. A shot has
 * three phases: a reload wait, an aim that starts only when a capsule from enemy to player is
 * clear, and a narrowing cone drawn by the LineRenderer until a random share of the aim time has
 * passed. While aiming, the enemy does not move. Start caches the components that Update uses.
 * TakeHit hides the enemy and reports the kill to GameInfo.
 */
using UnityEngine;

public class AI: MonoBehaviour {
	public float m_moveSpeed;

	public GameObject m_deathFx;
	
	public Bullet m_bulletPrefab;
	public float m_reloadTime;
	/// <summary>
	/// Cone angles in degrees, passed to Quaternion.AngleAxis; the drawn cone narrows from start to
	/// end over m_aimResolveTime seconds.
	/// </summary>
	public float m_aimConeStart;
	public float m_aimConeEnd;
	public float m_aimResolveTime;
	/// <summary>
	/// Range for the random fire threshold, compared with aim progress t, which is clamped to 0..1.
	/// </summary>
	public float m_minShootT;
	public float m_maxShootT;
	/// <summary>
	/// Lerp factor from the player position saved when aiming began to the live one: 0 keeps the
	/// saved point, 1 follows the player.
	/// </summary>
	public float m_retargetT;

	public float m_repathTime;
	public float m_pathNodeRadius;
	public float m_bulletRadius;
	
	public AudioClip[] m_shootSounds;
	public AudioClip m_deathSound;

	/// <summary>
	/// Also used as the capsule radius in path finding.
	/// </summary>
	public static float s_entityRadius = 0.2f;

	bool m_isAiming;
	float m_aimStartTime;
	float m_shootThreshold;
	Vector3 m_targetPosition;
	float m_lastShotTime;

	float m_lastPathTime;
	Vector3 m_nextWaypoint;
	/// <summary>
	/// True from a FindPathTo request until the finder reports Success; meanwhile the enemy keeps
	/// heading for the old waypoint.
	/// </summary>
	bool m_waitingForPath;

	CharacterController m_controller;
	LineRenderer m_lineRenderer;

	AiPathFinder m_pathFinder;

	AudioSource m_audioSource;

	public bool m_canMove = true;
	public bool m_canShoot = true;

	Material m_reloadMaterial;

	void Start() {
		m_controller = (CharacterController)GetComponent(typeof(CharacterController));
		m_lineRenderer = (LineRenderer)GetComponent(typeof(LineRenderer));
		m_audioSource = (AudioSource)GetComponent(typeof(AudioSource));
		m_pathFinder = (AiPathFinder)GetComponent(typeof(AiPathFinder));
		// Alpha cutoff on this material shows reload progress.
		m_reloadMaterial = ((MeshRenderer)GetComponentInChildren(typeof(MeshRenderer))).material;
	}

	/// <summary>
	/// Contact made through CharacterController.Move kills the player in melee.
	/// </summary>
	void OnControllerColliderHit(ControllerColliderHit hit) {
		Player p = (Player)hit.gameObject.GetComponent(typeof(Player));
		if (p) {
			p.RequestMeleeDeath();
		}
	}
	
	void Update() {
		LevelInfo li = (LevelInfo)FindObjectOfType(typeof(LevelInfo));

		if (li.GetState() != LevelState.Playing)
			return;

		// Movement stops during the aim, so the enemy stands still while the cone narrows.
		if (!m_isAiming && m_canMove)
			HandleMove();
		HandleAim();
	}

	void HandleAim() {
		if (m_isAiming) {
			// Aim progress, for example 1 s into a 2 s resolve time gives t = 0.5.
			float t = Mathf.Clamp((Time.time - m_aimStartTime) / m_aimResolveTime, 0, 1);

			// With a 40° start, a 10° end and t = 0.5, the cone is 40 - 30 × 0.5 = 25°.
			float cone = m_aimConeStart - (m_aimConeStart - m_aimConeEnd) * t;

			Player p = (Player)FindObjectOfType(typeof(Player));
			if (!p)
				return;
			
			Vector3 target = Vector3.Lerp(m_targetPosition, p.transform.position, m_retargetT);

			Vector3 toTarget = (target - transform.position);
			// edgeA and edgeB are the cone's edges, each turned half the cone about the vertical.
			// The line is drawn from zero width at the enemy to the gap between the edge ends.
			Quaternion rotA = Quaternion.AngleAxis(cone * -0.5f, Vector3.up);
			Vector3 edgeA = rotA * toTarget;
			Vector3 endA = transform.position + edgeA;

			Quaternion rotB = Quaternion.AngleAxis(cone * 0.5f, Vector3.up);
			Vector3 edgeB = rotB * toTarget;
			Vector3 endB = transform.position + edgeB;

			// Width grows from zero at the enemy to the gap between the edge ends, drawn out to
			// their midpoint.
			m_lineRenderer.SetWidth(0, Vector3.Distance(endA, endB));
			m_lineRenderer.SetPosition(0, transform.position);
			m_lineRenderer.SetPosition(1, endA + (endB - endA) * 0.5f);

			if (t >= m_shootThreshold) {
				m_isAiming = false;
				m_lineRenderer.enabled = false;

				// Picks a random direction between the two edges, so a narrower cone gives a
				// tighter spread.
				Vector3 bulletDir = Vector3.Slerp(edgeA, edgeB, Random.Range(0f, 1f));

				Bullet b = (Bullet)Instantiate(m_bulletPrefab, transform.position, Quaternion.LookRotation(bulletDir));
				b.SetPlayerOwned(false);
				m_audioSource.PlayOneShot(m_shootSounds[Random.Range(0, m_shootSounds.Length)]);

				// Starts the reload timer that the else branch checks.
				m_lastShotTime = Time.time;
			}

			m_reloadMaterial.SetFloat("_Cutoff", 0f);
		} else {
			if (m_canShoot &&
			    Time.time - m_lastShotTime > m_reloadTime) {
				Player p = (Player)FindObjectOfType(typeof(Player));
				if (!p)
					return;

				// Aiming starts only if no collider outside layer 8 lies within m_bulletRadius of
				// the line to the player; otherwise this check repeats each frame.
				if (!Physics.CheckCapsule(transform.position, p.transform.position, m_bulletRadius, ~(1<<8))) {
					m_isAiming = true;

					m_aimStartTime = Time.time;
					m_shootThreshold = Random.Range(m_minShootT, m_maxShootT);
					m_targetPosition = p.transform.position;
				
					m_lineRenderer.enabled = true;
				}

				m_reloadMaterial.SetFloat("_Cutoff", 0f);
			} else {
				// The cutoff shrinks as reload goes on: with a 2 s reload, 0.5 s after a shot, it
				// is 1 - 0.25 = 0.75.
				m_reloadMaterial.SetFloat("_Cutoff", 1-Mathf.Clamp((Time.time - m_lastShotTime) / m_reloadTime, 0f, 1f));
			}
		}
	}
	
	void HandleMove() {
		Player p = (Player)FindObjectOfType(typeof(Player));
		if (!p)
			return;
		
		Vector3 playerPosition = p.transform.position;
		
		// A new request every m_repathTime seconds restarts the search from the enemy's current
		// position.
		if (Time.time - m_lastPathTime > m_repathTime) {
			m_pathFinder.FindPathTo(playerPosition);
			m_lastPathTime = Time.time;
			
			m_waitingForPath = true;
		}
		
		if (m_waitingForPath) {
			if (m_pathFinder.GetState() == AiSearchState.Success) {
				// The first entry of a path is the position where the search started.
				m_nextWaypoint = m_pathFinder.GetNextWaypoint();
				m_waitingForPath = false;
			}
		} else if (Vector3.Distance(transform.position, m_nextWaypoint) < m_pathNodeRadius) {
			m_nextWaypoint = m_pathFinder.GetNextWaypoint();
		}
		
		// When the waypoint equals the current position, the normalized vector is zero and the
		// enemy stays put.
		m_controller.Move((m_nextWaypoint - transform.position).normalized * m_moveSpeed * Time.deltaTime);
	}
	

	/// <summary>
	/// Does nothing if no player exists; otherwise spawns the death effect, deactivates the enemy,
	/// then scores the award by the distance to the player.
	/// </summary>
	public void TakeHit() {
		Player p = (Player)FindObjectOfType(typeof(Player));
		if (!p)
			return;
		
		GameObject g = (GameObject)GameObject.Instantiate(m_deathFx, transform.position, Quaternion.identity);

		//parent effect to environment
		if (transform.parent != null)
			g.transform.parent = transform.parent;

		gameObject.SetActiveRecursively(false);

		GameInfo gi = (GameInfo)FindObjectOfType(typeof(GameInfo));
		if (gi) {
			gi.CheckAward(Vector3.Distance(transform.position, p.transform.position), transform.position);
			gi.PlaySound(m_deathSound);
		}
	}
}
