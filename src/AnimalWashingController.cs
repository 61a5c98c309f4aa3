/*
 * Fades a dirt sprite as water particles hit it, then sends a single score increment.
 */
using UnityEngine;

public class AnimalWashingController : MonoBehaviour {

    [SerializeField]
    private GameObject _waterFontain;
    [SerializeField]
    private tk2dSprite _dirt;
    
    protected bool IsWashed = false;
    protected float ParticleWashingEffect = 0.0005f;


    protected void OnParticleCollision(GameObject target) {
        // Each collision lowers alpha by ParticleWashingEffect; at 0.0005 that takes 2000 hits
        // from full opacity.
        if (target == _waterFontain && _dirt.color.a > 0) {
            _dirt.color = new Color(_dirt.color.r, _dirt.color.g, _dirt.color.b, _dirt.color.a - ParticleWashingEffect);
        } else if (!IsWashed) {
            IsWashed = true;
            SceneMessenger.Instance.Send("IncrementScore");
        }
    }
}
