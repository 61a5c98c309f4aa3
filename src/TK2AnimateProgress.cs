/*
 * Shows one frame of the tk2d animator's default clip, picked by the whole part of Progress and
 * wrapped by the clip's frame count. The frame is recomputed only when Progress changes.
 */
using UnityEngine;

public class TK2AnimateProgress : MonoBehaviour
{
    public float Progress;
    private tk2dSpriteAnimator  _animator;
    private float _prevProgress;

    void Update()
    {
        UpdateProgress();
    }

    public  void UpdateProgress()
    {
        if (_prevProgress.Equals(Progress) || Progress < 0)
        {
            return;
        }

        _prevProgress = Progress;

        if (_animator == null)
        {
            _animator = gameObject.GetComponent<tk2dSpriteAnimator>();
        }

        tk2dSpriteAnimationClip defaulClip = _animator.DefaultClip;
        int frameNumber = (int)Progress;
        // Example: with 8 frames, Progress 10.7 truncates to 10 and shows frame 2. Negative values
        // were skipped above.
        frameNumber %= defaulClip.frames.Length;
        _animator.SetFrame(frameNumber);
    }
}
