/*
 * Plays an assigned clip on the object's AudioSource whenever it collides with one of the listed
 * colliders.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SoundCreator : MonoBehaviour {

    [SerializeField]
    private Collider[] _createSoundColliders;
    [SerializeField]
    private AudioClip _audioClip;

    void Start() {
        audio.clip = _audioClip;
    }

    void OnCollisionEnter(Collision collision) {
        Debug.Log(collision.collider);
        // A collider listed twice triggers Play twice, which restarts the clip.
        foreach (Collider createSoundCollider in _createSoundColliders) {
            if (collision.collider == createSoundCollider) {
                audio.Play();
            }
        }
    }
}
