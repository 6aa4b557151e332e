/*
 * Drives the player through keyboard movement on the x and z axes, hold-and-release mouse aiming
 * with a firing cone that narrows over time before a shot, and death. Update skips movement while
 * aiming and ignores input once the level is in Defeat. A shot starts a reload timer that blocks
 * new aiming and is shown through a material's _Cutoff value. Death deactivates the player object,
 * which LevelInfo.Update reads as defeat.
 */
using UnityEngine;

public class Player : MonoBehaviour 
{
	// Public members
	public float m_moveSpeed;
	public float m_rotateSpeed;
	public float m_aimConeStart;
	public float m_aimConeEnd;
	public float m_aimResolveTime;
	public Bullet m_bulletPrefab;
	public float m_reloadTime;
	public GameObject m_deathFx;
	public AudioClip[] m_shootSounds;
	public AudioClip m_deathSound;

	// Private members
	private bool m_isAiming;
	private float m_aimStartTime;
	private float m_lastShotTime;
	private bool m_meleeDeath;
	private CharacterController m_controller;
	private LineRenderer m_lineRenderer;
	private AudioSource m_audioSource;
	private LevelInfo m_levelInfo;
	private Material m_reloadMaterial;

	// Methods
	void Update () 
	{
		// A melee death requested from elsewhere is carried out here, on the next Update.
		if (m_meleeDeath)
		{
			TakeHit(); // We are damaged and need to die
			return;
		}
		
		LevelInfo level = (LevelInfo) FindObjectOfType(typeof(LevelInfo));
		if (level.GetState() == LevelState.Defeat)
		{
			return;
		}
		
		if (!m_isAiming)
		{
			HandleMove();
		}
		
		HandleAim();
	}
	
	void Start ()
	{
		m_controller = (CharacterController) GetComponent(typeof(CharacterController));
		m_lineRenderer = (LineRenderer) GetComponent(typeof(LineRenderer));
		m_audioSource = (AudioSource) GetComponent(typeof(AudioSource));
		m_levelInfo = (LevelInfo) FindObjectOfType(typeof(LevelInfo));
		// This is the material of the first MeshRenderer found on this object or its children, and
		// it shows reload progress.
		m_reloadMaterial = ((MeshRenderer) GetComponentInChildren(typeof(MeshRenderer))).material;
	}
	
	// Private
	private void HandleAim()
	{
		if (m_isAiming)
		{
			float lerp = Mathf.Clamp((Time.time - m_aimStartTime) / m_aimResolveTime, 0.0f, 1.0f);
			// The cone angle narrows linearly from m_aimConeStart to m_aimConeEnd; for example, 40
			// to 10 over 1 s gives 25 degrees at 0.5 s.
			float theta = m_aimConeStart - (m_aimConeStart - m_aimConeEnd) * lerp;
			
			Camera cam = Camera.main;
			
			// The z of a screen point is a distance from the camera, here the camera's height
			// minus one.
			Vector3 mouse = new Vector3(Input.mousePosition.x, 
										Input.mousePosition.y, 
										Camera.main.transform.position.y - 1);
			Vector3 target = cam.ScreenToWorldPoint(mouse);
			Vector3 playerToMouse = target - transform.position;
			
			transform.forward = Vector3.RotateTowards(transform.forward, 
														playerToMouse, 
														m_rotateSpeed*Mathf.Deg2Rad*Time.deltaTime, 
														0.0f);
			
			// Ma and Mb are the mouse offset rotated by half the cone angle each way about the up
			// axis, giving the cone's two edges.
			Quaternion rotA = Quaternion.AngleAxis(theta * -1 * 0.5f, Vector3.up );
			Vector3 Ma = rotA * playerToMouse;
			Vector3 Pa = transform.position + Ma;
			Quaternion rotB = Quaternion.AngleAxis(theta * 0.5f, Vector3.up );
			Vector3 Mb = rotB * playerToMouse;
			Vector3 Pb = transform.position + Mb;
			
			// The line tapers from zero width at the player to the edge-to-edge width at the
			// midpoint between the edges.
			m_lineRenderer.SetWidth(0, Vector3.Distance(Pa,Pb));
			m_lineRenderer.SetPosition(0, transform.position);
			m_lineRenderer.SetPosition(1, Pa + (Pb - Pa) * 0.5f);
			
			if (Input.GetMouseButtonUp(0))
			{
				m_isAiming = false;
				m_lineRenderer.enabled = false;
				
				// The bullet takes a random direction between the two edges, so a narrower cone
				// scatters less.
				Vector3 bulletDir = Vector3.Slerp(Ma,Mb,Random.Range(0.0f,1.0f));
				Bullet bullet = (Bullet) Instantiate(m_bulletPrefab, transform.position, Quaternion.LookRotation(bulletDir));
				bullet.SetPlayerOwned(true);
				// Random.Range with integers excludes the upper bound, so the index stays within
				// the array.
				m_audioSource.PlayOneShot(m_shootSounds[Random.Range(0, m_shootSounds.Length)]);
				
				// This time drives the reload: with m_reloadTime 2, _Cutoff is set to 1 - 0.25 =
				// 0.75 half a second later and reaches 0 when aiming is allowed again.
				m_lastShotTime = Time.time;
			}
		}
		else if (Time.time - m_lastShotTime > m_reloadTime)
		{
			// Aiming can start only after m_reloadTime has passed since the last shot.
			if (Input.GetMouseButton(0))
			{
				m_isAiming = true;
				m_aimStartTime = Time.time;
				m_lineRenderer.enabled = true;
			}
			
			// Show recharge rate
			m_reloadMaterial.SetFloat("_Cutoff", 0.0f);
		}
		else
		{
			// Show recharge rate
			m_reloadMaterial.SetFloat("_Cutoff", 1.0f - Mathf.Clamp((Time.time - m_lastShotTime) / m_reloadTime, 0.0f, 1.0f));
		}
	}
	
	private void HandleMove()
	{
		// Movement eases in over the half second after Begin with a squared ramp: 0.25 s in, speed
		// is scaled by 0.5² = 0.25.
		float introPct = Mathf.Clamp((Time.time - m_levelInfo.GetStartedTime()) / 0.5f, 0.0f, 1.0f);
		introPct = Mathf.Pow(introPct, 2.0f);
		
		float x = 0.0f;
		float z = 0.0f;
		
		// Opposite keys cancel, and the two axes add independently, so a diagonal moves
		// m_moveSpeed along both x and z.
		if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow))
		{
			z += m_moveSpeed;	
		}
		if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow))
		{
			z -= m_moveSpeed;	
		}
		if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow))
		{
			x -= m_moveSpeed;	
		}
		if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow))
		{
			x += m_moveSpeed;	
		}
		
		Vector3 move = new Vector3(x, 0, z);
		
		if (m_controller == null)
			return;
		
		m_controller.Move(move * Time.deltaTime * introPct);
		
		transform.forward = Vector3.RotateTowards(transform.forward, 
													move, 
													m_rotateSpeed*Mathf.Deg2Rad*Time.deltaTime, 
													0.0f);
	}
	
	/// <summary>
	/// Only sets a flag; the death itself happens in the next Update.
	/// </summary>
	public void RequestMeleeDeath()
	{
		m_meleeDeath = true;
	}
	
	public void TakeHit()
	{
		Instantiate(m_deathFx, transform.position, Quaternion.identity);
		// LevelInfo.Update detects the player's death by this object becoming inactive.
		gameObject.SetActiveRecursively(false);
		gameObject.active = false;
		
		if (!gameObject.active)
		{
			GameInfo gameInfo = (GameInfo) FindObjectOfType(typeof(GameInfo));
			if (gameInfo)
			{
				gameInfo.PlaySound(m_deathSound);
				gameInfo.DuckMusic();
			}
		}
	}
}
