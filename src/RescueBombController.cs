/*
 * Burns down a bomb fuze after an activation message and then explodes. While the bomb is active,
 * each frame lowers _progress by Speed and uses it to set the horizontal offset of _HideTex on the
 * fuze material. When _progress reaches zero, the bomb sends the complete message, stops the fuze
 * flash particles and plays the collapse effect.
 */
using System;
using UnityEngine;

public class RescueBombController : MonoBehaviour {
    public string ActivateMessage = "bombActivate";

    public string OnCompleteMessage = "bombExploding";

    public float Speed = 0.01f;

    public bool Active;

    private ParticleSystem _explode;

    private GameObject _fuzeFlash;

    private Material _mat;

    private float _progress = 1f;
    
    private void Start()
	{
        SceneMessenger.Instance.Subscribe(ActivateMessage, Activate);
        _explode = gameObject.transform.FindChild("CollapseEffect").GetComponent<ParticleSystem>();

	    // sharedMaterial is edited directly, so every renderer using this material shows the same
	    // fuze offset.
	    _mat = GameObject.Find("Fuze").GetComponent<MeshRenderer>().sharedMaterial;
	    _fuzeFlash = GameObject.Find("FuzeFlash");

	    _mat.SetTextureOffset("_HideTex", new Vector2(0.5f, 0));
	}
	
	private void Activate(SceneMessage message)
	{
	    Active = true;
	    _fuzeFlash.animation.Play();
	}
	
	private void Update()
	{
        if (!Active) return;

        // The decrement is per frame and not scaled by time, so with Speed 0.01 the fuze lasts
        // about 100 frames; the offset goes from 0.5 at progress 1 down to 0.01 at progress 0.
        _progress -= Speed;
        _mat.SetTextureOffset("_HideTex", new Vector2(_progress*0.49f + 0.01f, 0));

        // _progress is never reset, so a later activation explodes on the next frame.
        if (_progress <= 0) {
            Active = false;
            Explode();
        }
	}
	
	private void Explode() {
        SceneMessenger.Instance.Send(OnCompleteMessage, this);

	    _fuzeFlash.GetComponent<ParticleSystem>().Stop();
	    _explode.Play();
	}

    private void OnDestroy() {
        SceneMessenger.Instance.Unsubscribe(this);           
    }
}
