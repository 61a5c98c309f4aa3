/*
 * Caches base.transform on first access and returns that reference afterwards, refetching only
 * when it compares equal to null.
 */
using UnityEngine;

public class MonoBehaviourCachedTransform : MonoBehaviour
{
	private Transform _cachedTransform;

	public new Transform transform {
		get {
			if (_cachedTransform == null) {
				_cachedTransform = base.transform;
			}
			return _cachedTransform;
		}
	}
}
