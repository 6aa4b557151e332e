using UnityEngine;

public class BossBehaviour : MonoBehaviour {
	float m_angle;
	public float m_rotationSpeed;

	public GameObject m_deathFx;
	
	void Update () {
		BossLevelInfo bli = (BossLevelInfo)FindObjectOfType(typeof(BossLevelInfo));
		if (!bli)
			return;

		if (bli.GetState() != LevelState.Playing)
			return;

		m_angle += m_rotationSpeed * Time.deltaTime;
		// Keeps the angle within 0 to 360 so it doesn't grow without bound.
		if (m_angle > 360)
			m_angle -= 360;

		transform.forward = Quaternion.AngleAxis(m_angle, Vector3.up) * Vector3.forward;

		// Stays true only when no AI object is active, which is the victory condition.
		bool hasAi = true;
		AI[] ais = (AI[])FindObjectsOfType(typeof(AI));
		foreach (AI ai in ais) {
			if (ai.gameObject.active) {
				hasAi = false;
				break;
			}
		}
		if (hasAi) {
			ParticleEmitter[] emitters = (ParticleEmitter[])FindObjectsOfType(typeof(ParticleEmitter));
			foreach (ParticleEmitter e in emitters) {
				e.emit = false;
			}

			// Emitters are stopped first, then the boss is hidden and replaced by the death
			// effect. Victory is requested once, since the level state is DelayVictory afterwards.
			this.gameObject.active = false;
			GameObject.Instantiate(m_deathFx, transform.position, Quaternion.identity);
			
			bli.RequestVictory();
		}
	}
}
