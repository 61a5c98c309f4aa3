/*
 * Sets the attached rigidbody's solver iteration count to _iterationCount once, on Start.
 */
using UnityEngine;

public class PhysicIterationIncreaser : MonoBehaviour {

	[SerializeField]
	private int _iterationCount = 11;

	void Start () {
		rigidbody.solverIterationCount = _iterationCount;
	}
}
