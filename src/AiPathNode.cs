/*
 * One node in the path graph, holding one-way links to other nodes and a width for each link.
 * Targets and widths are parallel lists, so they share an index. In the editor, each link is drawn
 * as a faint line with a sphere at its midpoint.
 */
using UnityEngine;
using System.Collections;

public class AiPathNode: MonoBehaviour {
	ArrayList m_connectionTargets = new ArrayList();
	ArrayList m_connectionWidths = new ArrayList();

	void OnDrawGizmos() {
		Gizmos.DrawIcon(transform.position, "AiPathNode.psd");

		for (int i=0; i<m_connectionTargets.Count; i++) {
			AiPathNode n = (AiPathNode)m_connectionTargets[i];
			if (n) {
				Color c = new Color(0,0,0,0.1f);
				Gizmos.color = c;
				Vector3 v1 = transform.position;
				Vector3 v2 = n.transform.position;
				Gizmos.DrawLine(v1, v2);

				// The sphere sits at the link's midpoint with the link width as its radius.
				Gizmos.DrawWireSphere(v1 + (v2 - v1).normalized * Vector3.Distance(v1, v2) * 0.5f, (float)m_connectionWidths[i]);
			}
		}
	}

	void OnDrawGizmosSelected() {
		Gizmos.DrawIcon(transform.position, "SelectedGizmo.psd");
	}

	/// <summary>
	/// Adds a link in one direction only; if the target is already linked, the call does nothing
	/// and the first width stays.
	/// </summary>
	public void AddConnectionTo(AiPathNode other, float width) {
		//make sure connection doesn't already exist
		for (int i = 0; i < m_connectionTargets.Count; i++) {
			if ((AiPathNode)m_connectionTargets[i] == other)
				return;
		}

		m_connectionTargets.Add(other);
		m_connectionWidths.Add(width);
	}

	/// <summary>
	/// Returns the live list itself, which AiPathFinder iterates through AiPathStep.
	/// </summary>
	public ArrayList GetConnections() {
		return m_connectionTargets;
	}
}
