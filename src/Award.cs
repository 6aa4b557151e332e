/*
 * Shows floating text at its world position that fades out and drifts up over m_duration seconds.
 * The label is kept inside the screen, and the object destroys itself when the time is up.
 */
using UnityEngine;

public class Award: MonoBehaviour {
	public GUISkin m_skin;

	public int m_width;
	public int m_height;

	public int m_driftDistance;
	public float m_duration;

	public string m_text;
	
	float m_birthTime;
	
	void OnGUI() {
		GUI.skin = m_skin;

		float t = Mathf.Clamp((Time.time - m_birthTime) / m_duration, 0, 1);

		// Alpha falls with t squared: at t = 0.5 it is 0.75.
		Color c = new Color(1, 1, 1, 1-t*t);
		GUI.color = c;

		int drift = (int)(m_driftDistance * t);

		Vector2 screenPoint = Camera.main.WorldToScreenPoint(transform.position);
		// GUI y runs downward, so screen y is flipped; a larger drift lifts the label.
		Rect rect = new Rect(screenPoint.x - m_width / 2, Screen.height - (screenPoint.y - m_height / 2 + drift), m_width, m_height);

		// A rect 30 px past the left edge gets xShift = 30; one 10 px past the right edge gets
		// xShift = -10.
		int xShift = (int)(Mathf.Max(0, 0 - rect.x) + Mathf.Min(0, Screen.width - (rect.x + rect.width)));
		int yShift = (int)(Mathf.Max(0, 0 - rect.y) + Mathf.Min(0, Screen.height - (rect.y + rect.height)));

		rect = new Rect(rect.x + xShift, rect.y + yShift, rect.width, rect.height);

		GUI.Label(rect, m_text, m_skin.GetStyle("Award"));

		// After the full duration the whole object is removed.
		if (t >= 1) {
			Destroy(gameObject);
		}
	}
	
	void Start() {
		m_birthTime = Time.time;
	}
}
