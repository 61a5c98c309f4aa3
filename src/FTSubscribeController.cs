/*
 * Shows an email subscription form at most once per app run, and only when no valid email is
 * stored. With child protection it first asks for the math unlock and opens the form when told
 * protection is removed. Without it, the form opens directly. Taps on objects named
 * "CloseSubscribe" and "SubscribeButton" close it or submit it. A valid email with the age box
 * ticked is saved to PlayerPrefs, announced and passed to ForParentsHelper before the form closes.
 * Message and tap handlers are added in OnEnable and removed on disable and destroy.
 */
using UnityEngine;

public class FTSubscribeController : MonoBehaviour
{
    [SerializeField]
    private GameObject _form;
    [SerializeField]
    private tk2dUITextInput _email;
    [SerializeField]
    private tk2dUIToggleControl _confirmAge;
    [SerializeField]
    private bool _enableChildProtection = true;

    protected virtual void OnEnable()
    {
        EasyTouch.On_SimpleTap += OnSimpleTap;
        SceneMessenger.Instance.Subscribe(MathUnlocker.RemoveProtectionMessage, OpenSubscribe);
        SceneMessenger.Instance.Subscribe(MathUnlocker.CloseMessage, MathUnlockerClosed);
    }

    protected virtual void Start()
    {
        // A null default makes a missing key come back as null, which the check below treats like
        // an invalid email.
        var email = PlayerPrefs.GetString(ForParentsHelper.Instance.PrefKeySubscribeEmail, null);
        if (!FTSubscribeCounter.SubscribeShown)
        {
            if(email == null || !ForParentsHelper.IsValidEmail(email))
            {
                if(!_enableChildProtection)
                {
                    // The sender is set to this so that OpenSubscribe's sender check accepts the
                    // call.
                    var msg = new SceneMessage();
                    msg.Sender = this;
                    OpenSubscribe(msg);
                }
                else
                {
                    SceneMessenger.Instance.Send(MathUnlocker.ShowMessage, this, null);
                }
            }
        }
    }

    void OnSimpleTap(Gesture gesture)
    {
        if(gesture.pickObject != null)
        {
            switch(gesture.pickObject.name)
            {
                case "CloseSubscribe":
                    CloseSubscribe(null);
                    break;

                case "SubscribeButton":
                    DoSubscribe();
                    break;
            }
        }
    }

    protected virtual void OnDisable()
    {
        EasyTouch.On_SimpleTap -= OnSimpleTap;
        SceneMessenger.Instance.Unsubscribe(MathUnlocker.RemoveProtectionMessage, OpenSubscribe);
        SceneMessenger.Instance.Unsubscribe(MathUnlocker.CloseMessage, MathUnlockerClosed);
    }

    void OnDestroy()
    {
        EasyTouch.On_SimpleTap -= OnSimpleTap;
        SceneMessenger.Instance.Unsubscribe(MathUnlocker.RemoveProtectionMessage, OpenSubscribe);
        SceneMessenger.Instance.Unsubscribe(MathUnlocker.CloseMessage, MathUnlockerClosed);
    }

    protected void DoSubscribe()
    {
        // Invalid input or an unticked age box leaves the form open and saves nothing.
        if(ForParentsHelper.IsValidEmail(_email.Text) && _confirmAge.IsOn)
        {
            PlayerPrefs.SetString(ForParentsHelper.Instance.PrefKeySubscribeEmail, _email.Text);
            SceneMessenger.Instance.Send(SubscribeController.SubscribedMessage, (SceneMessage)null);
            ForParentsHelper.Instance.Subscribe();
            CloseSubscribe(null);
        }
    }

    protected void OpenSubscribe(SceneMessage message)
    {
        // Messages from any other sender are ignored, so several instances don't all open their
        // forms.
        if(message.Sender == this)
        {
            _form.SetActive(true);
            // The static flag persists across scene loads, so Start will not offer the form again
            // this run.
            FTSubscribeCounter.SubscribeShown = true;
        }
    }

    protected void CloseSubscribe(SceneMessage message)
    {
        // Clearing the text means a reopened form starts empty.
        _email.Text = string.Empty;
        _form.SetActive(false);
    }

    /// <summary>
    /// Closing the math lock without solving it sends the player back to the main scene; a right
    /// answer has already opened the form.
    /// </summary>
    private void MathUnlockerClosed(SceneMessage message)
    {
        if(message.Sender == this && !_form.activeSelf)
        {
            SceneManager.Instanse.LoadLevel("Main", true);
        }
    }
}
