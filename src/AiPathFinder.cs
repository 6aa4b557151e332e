/*
 * Runs an A* search over the scene's AiPathNodes, spread across physics steps with at most
 * m_maxFrameIterations expansions each. FindPathTo seeds the open set with a step at this object's
 * position and sets the state to Searching. Each FixedUpdate then pops the step with the lowest
 * pathCost + hDistance. It adds the destination directly when a capsule to it is clear, and
 * otherwise adds the step's node connections. The search ends with a complete path when the
 * destination is popped. If the open set runs dry, it ends with a partial path to the closed step
 * nearest the destination. Callers poll GetState and consume the result through GetNextWaypoint,
 * one position at a time, starting with the start position.
 */
using UnityEngine;
using System.Collections;

public class AiPathFinder: MonoBehaviour {
	protected AiSearchState m_state;
	protected Vector3 m_startPosition = Vector3.zero;
	protected Vector3 m_destPosition = Vector3.zero;
	protected ArrayList m_openSet = new ArrayList();
	protected ArrayList m_closedSet = new ArrayList();
	protected ArrayList m_path = new ArrayList();
	protected float m_pathDistance;
	protected int m_pathIterations;
	/// <summary>
	/// Limits the work per FixedUpdate; a long search resumes on the next physics step.
	/// </summary>
	protected int m_maxFrameIterations = 50;
	protected int m_frameIterations;

	/// <summary>
	/// Filled in Start and read only by FindBestNodeFromTo.
	/// </summary>
	protected AiPathNode[] m_pathNodes;

	public bool m_useDebug;
	public bool m_showPath;

	void FixedUpdate() {
		switch(m_state) {
			case AiSearchState.NoTarget:
				break;
			case AiSearchState.Searching:
				m_frameIterations = 0;
				while (m_frameIterations < m_maxFrameIterations) {
					m_pathIterations++;
					m_frameIterations++;

					// Find the path step in the openSet with the highest priority
					// This is its smallest cost (step cost plus estimated distance cost)
					AiPathStep nextStep = null;
					// A step whose total cost is not below this value is never chosen.
					float bestStepCost = 1000000;
					foreach (AiPathStep step in m_openSet) {
						float cost = step.pathCost + step.hDistance;
						if (cost < bestStepCost) {
							nextStep = step;
							bestStepCost = cost;
						}
					}

					// If openSet is empty, failure
					// Additionally if there are any partial steps we can take, take one
					if (nextStep == null) {
						if (m_path == null)
							m_path = new ArrayList();
						
						// Find best estimated distance to destination
						// Use this to find a tile to complete the path with
						bestStepCost = 1000000;
						foreach (AiPathStep step in m_closedSet) {
							// The start step is excluded, so a partial path must move at least one
							// step.
							if (step.hDistance < bestStepCost && step.position != m_startPosition) {
								nextStep = step;
								bestStepCost = step.hDistance;
							}
						}
						
						if (nextStep == null) {
							m_state = AiSearchState.Failure;
						} else {
							m_path.Clear();
							
							// Path distance should be the current pathCost + the estimated distance
							m_pathDistance = nextStep.pathCost + Vector3.Distance(nextStep.position, m_destPosition);
							
							// Walks the prevStep links back, inserting at the front; the root step
							// has no prevStep, so the start is added after the loop.
							for (AiPathStep ps = nextStep; ps.prevStep != null; ps = ps.prevStep) {
								m_path.Insert(0, ps.position);
							}
							m_path.Insert(0, m_startPosition);
							
							// The goal becomes the partial end point, so later logs report where
							// the path really ends.
							m_destPosition = nextStep.position;
							
							if (m_useDebug) {
								Debug.Log ("'" + name + "' found PARTIAL path (" + m_path.Count + " steps, cost " + m_pathDistance + ") to '" + m_destPosition + "' in " + m_pathIterations + " iterations");
							}
							
							// A path that holds only the start gives nothing to walk to.
							if (m_path.Count <= 1) m_state = AiSearchState.Failure; else m_state = AiSearchState.Success;
						}
						
						break;
					}
					
					// Next step has the destination; done
					if (nextStep.position == m_destPosition) {
						if (m_path == null)
							m_path = new ArrayList();
						m_path.Clear();
						
						m_pathDistance = nextStep.pathCost;
						
						for (AiPathStep ps=nextStep; ps.prevStep != null; ps = ps.prevStep) {
							m_path.Insert(0, ps.position);
						}
						m_path.Insert(0, m_startPosition);
						
						if (m_useDebug) {
							Debug.Log ("'" + name + "' found COMPLETE path (" + m_path.Count + " steps, cost " + m_pathDistance + ") to '" + m_destPosition + "' in " + m_pathIterations + " iterations");
						}
						
						if (m_path.Count <= 1) m_state = AiSearchState.Failure; else m_state = AiSearchState.Success;

						break;
					}

					// Expand from this node
					m_openSet.Remove(nextStep);
					// A clear straight line to the goal adds the goal as a step with zero estimate
					// and skips graph connections.
					if (!Physics.CheckCapsule(nextStep.position, m_destPosition, AI.s_entityRadius, ~(1<<8))) {
						AiPathStep ps = new AiPathStep();
						ps.node = null;
						ps.position = m_destPosition;
						ps.prevStep = nextStep;
						ps.pathCost = nextStep.pathCost + Vector3.Distance(nextStep.position, m_destPosition);
						ps.hDistance = 0;
						
						m_openSet.Add(ps);
					} else {
						// Nodes are skipped only when already closed, so the same node may sit in
						// the open set more than once.
						foreach (AiPathNode targetNode in nextStep.GetConnections()) {
							bool onClosed = false;
							foreach (AiPathStep cStep in m_closedSet) {
								if (cStep.position == targetNode.transform.position) {
									onClosed = true;
									break;
								}
							}
						
							if (!onClosed) {
								AiPathStep ps = new AiPathStep();
								ps.node = targetNode;
								ps.position = targetNode.transform.position;
								ps.prevStep = nextStep;
								ps.pathCost = nextStep.pathCost + Vector3.Distance(nextStep.position, targetNode.transform.position);
								ps.hDistance = Vector3.Distance(targetNode.transform.position, m_destPosition);
								
								m_openSet.Add(ps);
							}
						}
					}

					// Add to closed from open
					m_closedSet.Add(nextStep);
				}
				break;
			case AiSearchState.Success:
				break;
			case AiSearchState.Failure:
				break;
		}
	}

	void OnDrawGizmos() {
		if (Application.isPlaying && m_showPath && m_state == AiSearchState.Success) {
			Gizmos.color = Color.red;
			for(int i = 0; i < m_path.Count-1; i++) {
				Vector3 v1 = (Vector3)m_path[i];
				Vector3 v2 = (Vector3)m_path[i + 1];
				Gizmos.DrawLine(v1, v2);
			}
		}
	}

	void Start() {
		m_pathNodes = (AiPathNode[])FindObjectsOfType(typeof(AiPathNode));
	}
	
	/// <summary>
	/// Score is squared distance to start plus half the squared distance to dest. A node 2 from
	/// start and 4 from dest scores 4 + 8 = 12. Returns null when there are no nodes.
	/// </summary>
	public AiPathNode FindBestNodeFromTo(Vector3 start, Vector3 dest) {
		AiPathNode best = null;
		float bestScore = 1000000;

		for (int i = 0; i < m_pathNodes.Length; i++) {
			Vector3 v1 = start - m_pathNodes[i].transform.position;
			float score1 = v1.sqrMagnitude;
			float score2 = (dest - m_pathNodes[i].transform.position).sqrMagnitude * 0.5f;
			if (score1 + score2 < bestScore) {
				best = m_pathNodes[i];
				bestScore = score1 + score2;
			}
		}

		return best;
	}

	/// <summary>
	/// Clears all sets and starts a new search; any earlier result is lost at once.
	/// </summary>
	public void FindPathTo(Vector3 destination) {
		if (m_path != null)
			m_path.Clear();
		m_openSet.Clear();
		m_closedSet.Clear();
		
		m_pathIterations = 0;
		
		m_startPosition = transform.position;
		m_destPosition = destination;

		AiPathStep ps = new AiPathStep();
		ps.node = null;
		ps.position = m_startPosition;
		ps.prevStep = null;
		ps.pathCost = 0;
		ps.hDistance = Vector3.Distance(m_startPosition, m_destPosition);

		m_openSet.Add(ps);

		if (m_useDebug) {
			Debug.Log ("'" + name + "' begin A* from '" + m_startPosition + "' to '" + m_destPosition + "'");
		}

		m_state = AiSearchState.Searching;
	}

	/// <summary>
	/// Removes and returns the front of the path; the caller advances by calling again.
	/// </summary>
	public Vector3 GetNextWaypoint() {
		if (m_path.Count > 0) {
			Vector3 s = (Vector3)m_path[0];
			m_path.RemoveAt(0);
			return s;
		}

		//if no path, don't move.
		return transform.position;
	}

	public float GetPathDistance() {
		return m_pathDistance;
	}

	public AiSearchState GetState() {
		return m_state;
	}

	/// <summary>
	/// Returns the finder to NoTarget, so FixedUpdate does no work until FindPathTo is called.
	/// </summary>
	public void Reset() {
		m_state = AiSearchState.NoTarget;
		m_startPosition = Vector3.zero;
		m_destPosition = Vector3.zero;
		m_path.Clear();
		m_openSet.Clear();
		m_closedSet.Clear();
	}
}
