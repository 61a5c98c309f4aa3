/*
 * Makes a bat blink in an endless loop: after a random pause of 1 to 2.5 seconds the eye sprite
 * switches to its closed frame, and 0.1 seconds later it switches back to open, which starts the
 * next pause.
 */
using UnityEngine;

public class BatWinking : MonoBehaviour 
{
    [SerializeField]
    private tk2dSprite _batsEyeSprite;

    void Start () 
    {
        AwakeWinkingBat();
    }

    private void AwakeWinkingBat()
    {
        float time = Random.Range(1.0f, 2.5f);
        // Invoke finds the method by its name string, so renaming WinkingBat or OpenEyes breaks
        // the loop.
        Invoke("WinkingBat", time);
    }
    private void WinkingBat()
    {
        int closeSpriteId = _batsEyeSprite.GetSpriteIdByName("CloseEyes");
        _batsEyeSprite.spriteId = closeSpriteId;

        Invoke("OpenEyes", 0.1f);
    }
    private void OpenEyes()
    {
        //OpenEyes
        int closeSpriteId = _batsEyeSprite.GetSpriteIdByName("OpenEyes");
        _batsEyeSprite.spriteId = closeSpriteId;

        AwakeWinkingBat();
    }
}
