/*
 * Collects revive-point transforms from a root's children and picks a respawn position from a
 * death position. Loading a level clears the list first, while endless mode appends to it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 复活点：地图里 "RevivePoints" 的子物体。英雄复活在它死亡处之前最后一个复活点。
/// </summary>
public class ReviveMgr : MonoBehaviour {
	public static ReviveMgr instance;
	List<Transform> points = new List<Transform> ();

	void Awake(){
		instance = this;
	}

	public void AddLevelRevivePoints(Transform root){
		points.Clear ();
		AddEndlessRevivePoints (root);
	}

	public void AddEndlessRevivePoints(Transform root){
		for (int i = 0; i < root.childCount; i++) {
			points.Add (root.GetChild (i));
		}
	}

	/// <summary>
	/// At least one point is needed. It keeps the rightmost point that is not past the death x, so
	/// points at x 0, 10 and 20 with a death at 15 give 10. If no point lies left of the death, the
	/// first point is used.
	/// </summary>
	public Vector3 GetRevivePos(Vector3 diePos){
		Vector3 pos = points [0].position;
		foreach (Transform t in points) {
			if (t.position.x <= diePos.x && t.position.x > pos.x)
				pos = t.position;
		}
		return pos;
	}
}
