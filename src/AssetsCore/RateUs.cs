/*
 * Star-rating view: touching a star lights it and every star before it, and releasing opens
 * Marketplace.RatingUrl for four or five stars or a mail link for fewer. Both go through the
 * MathUnlocker gate with the URL stored as Sender. When the gate completes, Unlock calls Open
 * again, which records the rating, hides the view, fires _complete and opens the URL.
 */
using UnityEngine;
using UnityEngine.Events;

namespace AssetsCore {
public class RateUs : AbstractView {
    private const string _negativeReviewURL =
        "mailto:info@apps.example?subject=Report%20a%20problem&body=If%20you%20have%20any%20problems%20or%20dislikes%20with%20our%20app%20don't%20hesitate%20to%20contact%20us.";

    /// <summary>
    /// True once Open has gone through its second pass, since only that sets the key; the stored
    /// value is never read.
    /// </summary>
    public static bool IsRated {
        get {
            return PlayerPrefs.HasKey("RateUs");
        }
    }

    [SerializeField]
    private GameObject[] _stars;
    [SerializeField]
    private GameObject _backColl;
    [SerializeField]
    private UnityEvent _complete = new UnityEvent();

    /// <summary>
    /// 0 while no star is chosen, otherwise 1 up to the number of stars.
    /// </summary>
    private int rate;

    protected override void OnEnable ()
    {
        base.OnEnable();
        this.RestoreRate();
        EasyTouch.On_TouchStart += this.OnTouchStart;
        EasyTouch.On_TouchUp += this.OnTouchUp;
        // OnDisable removes these handlers again, so a hidden view reacts to neither touches nor
        // gate results.
        MathUnlocker.OnComplete += this.Unlock;
        EventTracker.Log("RateUs Open");
    }

    protected override void OnDisable ()
    {
        base.OnDisable();
        EasyTouch.On_TouchStart -= this.OnTouchStart;
        EasyTouch.On_TouchUp -= this.OnTouchUp;
        MathUnlocker.OnComplete -= this.Unlock;
        EventTracker.Log("RateUs Close");
    }

    private void Unlock ()
    {
        if (MathUnlocker.Sender is string) {
            this.Open(MathUnlocker.Sender as string);
        }
    }

    private void OnTouchStart (Gesture gesture)
    {
        for (int i = 0; i < this._stars.Length; i++) {
            if (this._stars [i] == gesture.pickObject) {
                foreach (GameObject gameObject in this._stars) {
                    // Child 0 of each star holds the lit mesh. All are hidden first, then stars 0
                    // through rate-1 are shown; touching the third star sets rate to 3 and lights
                    // the first three.
                    gameObject.transform.GetChild(0).GetComponent<MeshRenderer>().enabled = false;
                }
                this.rate = i + 1;
                for (int j = 0; j < this.rate; j++) {
                    this._stars [j].transform.GetChild(0).GetComponent<MeshRenderer>().enabled = true;
                }
                break;
            }
        }
        // Touching the view itself before any star is chosen plays each star's Animation.
        if (this.rate == 0 && gesture.pickObject == base.gameObject) {
            foreach (GameObject gameObject2 in this._stars) {
                Animation component = gameObject2.GetComponent<Animation>();
                if (component != null) {
                    component.Play();
                }
            }
        }
    }

    private void RestoreRate ()
    {
        this.rate = 0;
        int i = this._stars.Length;
        while (--i >= 0) {
            this._stars [i].transform.GetChild(0).GetComponent<MeshRenderer>().enabled = false;
        }
    }

    private void OnTouchUp (Gesture gesture)
    {
        // The link opens only on release, after a star has been chosen; a release while the gate
        // asked here is open (on its buttons) leaves the opening to Unlock.
        if (this.rate != 0 && MathUnlocker.Sender == null) {
            // A rate of 4 or 5 opens the feed's rating URL; 1 to 3 opens the mail link.
            if (this.rate > 3) {
                this.Open(Marketplace.RatingUrl);
            } else {
                this.Open(_negativeReviewURL);
            }
        }
    }

    public void Open (string url)
    {
        // The first pass opens the gate and parks the URL; the second pass, from Unlock, performs
        // the open. A null URL on that second pass does nothing.
        if (MathUnlocker.Sender == null) {
            MathUnlocker.ShowGlobal(null);
            MathUnlocker.Sender = url;
        } else if (url != null) {
            EventTracker.Log("RateUs_" + this.rate);
            PlayerPrefs.SetInt("RateUs", 1);
            base.Hide();
            this._complete.Invoke();
            Application.OpenURL(url);
        }
    }
}
}
