using UnityEngine;
using System.Collections;

public class AiPathStep {
	public AiPathNode node;
	public Vector3 position;
	public AiPathStep prevStep;
	public float pathCost;
	public float hDistance;

	/// <summary>
	/// A step without a node connects to every path node reachable from its position, using the
	/// same entity-radius capsule test.
	/// </summary>
	public ArrayList GetConnections() {
		//if a normal node, return its connections (if any).
		if (node) {
			return node.GetConnections();
		} else { //if a match node, return all nodes that are _not_ blocked from here
			ArrayList r = new ArrayList();
			AiPathNode[] nodes = (AiPathNode[])GameObject.FindObjectsOfType(typeof(AiPathNode));

			foreach (AiPathNode n in nodes) {
				if (!Physics.CheckCapsule(position, n.transform.position, AI.s_entityRadius, ~(1<<8))) {
					r.Add(n);
				}
			}

			return r;
		}
	}
}
