/*
 * Looks up a descendant transform by exact name, searching inactive children too but never the
 * object itself; returns null when none matches.
 */
using UnityEngine;

// キャラクタのボーン（子ノード）を名前で引く
public class TAnimCreate : MonoBehaviour
{
	public Transform getBoneNodeByNodeName(string nodename)
	{
		foreach (Transform t in GetComponentsInChildren<Transform>(true))
		{
			if (t != transform && t.name == nodename)
				return t;
		}
		return null;
	}
}
