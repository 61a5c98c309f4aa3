/*
 * At start, physics ignores collisions between each origin collider and every collider in its
 * list; the two pairs are independent.
 */
using UnityEngine;

public class IgnoreCollisionList : MonoBehaviour {
	
	[SerializeField]
	private Collider[] _ignoredCollider;
	[SerializeField]
	private Collider _originCollider;
	
	[SerializeField]
	private Collider[] _ignoredCollider1;
	[SerializeField]
	private Collider _originCollider1;	
	
	void Start () 
	{
		foreach (Collider col in _ignoredCollider)
			Physics.IgnoreCollision(_originCollider, col);
		foreach (Collider col1 in _ignoredCollider1)
			Physics.IgnoreCollision(_originCollider1, col1);
	}

}
