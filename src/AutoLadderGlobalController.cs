/*
 * Coordinates a fire-rescue scene by turning named SceneMessenger messages into the next steps of
 * the level. Start finds the car body and the two fireman holders by name and subscribes the
 * handlers, and OnDestroy drops them all. The car entering the fireplace trigger lets the fireman
 * be dragged out. Dropping him at the fireplace brakes the car and starts a 10-second burn tween
 * on the building sprite, which pauses while water is sprayed. Quenching both fires kills that
 * tween and marks success; if the tween finishes first, the building is lost instead. The car body
 * reaching the sign sends mission complete with that success flag.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins.Core;

public class AutoLadderGlobalController : MonoBehaviour
{

	/// <summary>
	/// Message names must match the strings used by the scripts that send or receive them; being
	/// public, they can be changed per scene in the Inspector.
	/// </summary>
	public string OnHornMessage = "hornStart";
    public string SparrowScareMessage = "sparrowScare";
    public string OnSparrowFlownMessage = "sparrowHasFlown";

    public string FireplaceTriggerMessage = "fireplaceTrigger";
    public string FireplaceTriggerExitMessage = "fireplaceTriggerExit";
    public string OnFiremanAllowDragMessage = "firemanSwitchToDrag";
    public string FiremanToPassiveMessage = "firemanSwitchToPassive";
    public string OnFiremanDroppedMessage = "firemanDropped";
    public string FiremanToWaitingModeMessage = "firemanToWaitingMode";
    public string OnFiremanGotPipeMessage = "firemanGotPipe";
    public string FiremanToControlModeMessage = "firemanSwitchToControl";
    public string CarBrakeMessage = "brakeCar";
    public string CarUnBrakeMessage = "unBrakeCar";

    public string OnPipeInCarDropped = "pipeInCarDropped";
    public string PipeInCarActivate = "pipeInCarActivate";

    public string OnFireQuenchedMessage = "fireQuenched";
    public string AllFiresQuenchedMessage = "allFiresQuenched";

    public string OnSignTriggerMessage = "signTrigger";

    public string OnWaterpumpConnectedMessage = "waterpumpConnected";

    public string BodyMagicMagnetActivate = "bodyMagicMagnetActivate";
    public string BodyMagicMagnetDeactivate = "bodyMagicMagnetDeactivate";

    public string OnShowDragOutHintsMessage = "showDragOutHints";
    public string OnShowDragInHintsMessage = "showDragInHints";
    public string OnHideDragOutHintsMessage = "hideDragOutHints";
    public string OnShowSmallDoorHintMessage = "showSmallDoorHint";
    public string OnHideSmallDoorHintMessage = "hideSmallDoorHint";
    public string SmallDoorOpenMessage = "smallDoorOpen";
    public string OnShowPipeBubbleMessage = "showPipeBubble";
    public string OnHidePipeBubbleMessage = "hidePipeBubble";

    public string OnBuildingBurntMessage = "buildingWasBurnt";

    /// <summary>
    /// Holder and car body names are looked up once with GameObject.Find in Start, so these objects
    /// must exist in the scene when it starts.
    /// </summary>
    public string FireplaceFiremanHolderName = "FireplaceFiremanHolder";
    public string CarFiremanHolderName = "FiremanHolder";

    public string QuenchingStartSignal = "quenchingStart";
    public string QuenchingStopSignal = "quenchingStop";

    public string OnFiremanDropPipeMessage = "firemanDropPipe";

    public string OnMissionCompleteMessage = "missionComplete";

    public string CarBodyName = "BodyCollider";

    public GameObject Pipe;
    public GameObject BuildingBurnt;

    private GameObject _carBody;
    /// <summary>
    /// Counts down once per quench message: 2, then 1, then 0 ends the level as a win. Further
    /// messages go below zero and never match the zero check again.
    /// </summary>
    private int _firesLeft = 2;
    /// <summary>
    /// True from the fireman's drop at the fireplace until his drop back into the car;
    /// FireplaceCarExit reads it.
    /// </summary>
    private bool _firemanInFireplace = false;
    private GameObject _fireplaceFiremanHolder;
    private GameObject _carFiremanHolder;
    private bool _pipeWasGotByHands = false;
    private bool _smallDoorIsClosed = true;
    /// <summary>
    /// Created by StartBurning, so it exists only after the fireman has been dropped at the
    /// fireplace.
    /// </summary>
    private Tweener _burningTween;
    /// <summary>
    /// Only FireQuenched sets this; SignCatchedSomething passes it on as the level result.
    /// </summary>
    private bool _sceneSuccess = false;
    // Use this for initialization
    void Start ()
    {
        _carBody = GameObject.Find(CarBodyName);
        _fireplaceFiremanHolder = GameObject.Find(FireplaceFiremanHolderName);
        _carFiremanHolder = GameObject.Find(CarFiremanHolderName);
		SceneMessenger.Instance.Subscribe(OnHornMessage, HornHasBeeped);
        SceneMessenger.Instance.Subscribe(OnSparrowFlownMessage, SparrowHasFlown);
		SceneMessenger.Instance.Subscribe(OnHornMessage, HornHasBeeped);
        SceneMessenger.Instance.Subscribe(FireplaceTriggerMessage, FireplaceCarEnter);
        SceneMessenger.Instance.Subscribe(FireplaceTriggerExitMessage, FireplaceCarExit);
        SceneMessenger.Instance.Subscribe(OnFiremanDroppedMessage, FiremanWasDropped);
        SceneMessenger.Instance.Subscribe(OnFiremanGotPipeMessage, FiremanGotPipe);
        SceneMessenger.Instance.Subscribe(OnPipeInCarDropped, PipeInCarDropped);
        SceneMessenger.Instance.Subscribe(OnFireQuenchedMessage, FireQuenched);
        SceneMessenger.Instance.Subscribe(OnSignTriggerMessage, SignCatchedSomething);
        SceneMessenger.Instance.Subscribe(OnWaterpumpConnectedMessage, WaterpumpGotPipe);
        SceneMessenger.Instance.Subscribe(SmallDoorOpenMessage, SmallDoorOpened);
        SceneMessenger.Instance.Subscribe(QuenchingStartSignal, QuenchingStarted);
        SceneMessenger.Instance.Subscribe(QuenchingStopSignal, QuenchingStopped);
	}

    /// <summary>
    /// Water stopping lets the building carry on burning from where the tween was paused.
    /// </summary>
    private void QuenchingStopped(SceneMessage message)
    {
        _burningTween.Play();
    }

    private void QuenchingStarted(SceneMessage message)
    {
        _burningTween.Pause();
    }

    /// <summary>
    /// Recording the open door keeps FiremanWasDropped from showing the small-door hint later.
    /// </summary>
    private void SmallDoorOpened(SceneMessage message)
    {
        _smallDoorIsClosed = false;
        SceneMessenger.Instance.Send(OnHideSmallDoorHintMessage, this, null);
    }

    private void SignCatchedSomething(SceneMessage message)
    {
        // The sign trigger sends the collider that touched it, and only the car body's collider
        // counts.
        Collider obj = (Collider)message.Data;
        if (obj == _carBody.collider)
        {
            SceneMessenger.Instance.Send(OnMissionCompleteMessage, this, _sceneSuccess);
        }
    }

    /// <summary>
    /// On the last fire it announces the win, lets the fireman be dragged back to the car holder,
    /// drops the pipe and shows drag-in hints. Killing the sprite's tween stops BurningComplete
    /// from ever running, so the lose path cannot follow a win.
    /// </summary>
    private void FireQuenched(SceneMessage message)
    {
        _firesLeft--;
        if (_firesLeft == 0)
        {
            SceneMessenger.Instance.Send(AllFiresQuenchedMessage, this, null);
            SceneMessenger.Instance.Send(OnFiremanAllowDragMessage, this, _carFiremanHolder);
            SceneMessenger.Instance.Send(OnFiremanDropPipeMessage, this, null);
            SceneMessenger.Instance.Send(OnShowDragInHintsMessage, null);
            HOTween.Kill(BuildingBurnt.GetComponent<tk2dSprite>());
            _sceneSuccess = true;
        }
    }

    private void PipeInCarDropped(SceneMessage message)
    {
        // The message data is the dropped object; it is destroyed and the scene's own Pipe object
        // is shown in its place.
        Destroy((GameObject)message.Data);
        Pipe.SetActive(true);
    }

    /// <summary>
    /// The fireman holding the pipe is the condition that CheckForAllowConrol tests.
    /// </summary>
    private void FiremanGotPipe(SceneMessage message)
    {
        _pipeWasGotByHands = true;
        CheckForAllowConrol();
        SceneMessenger.Instance.Send(OnHidePipeBubbleMessage, this, null);
    }

    /// <summary>
    /// A water-pump connection passes the fireman to control mode only if he already holds the
    /// pipe.
    /// </summary>
    private void WaterpumpGotPipe(SceneMessage message)
    {
        CheckForAllowConrol();
    }

    /// <summary>
    /// Sends control mode on every call while the pipe is in hand; it sends nothing before that.
    /// </summary>
    private void CheckForAllowConrol()
    {
        if (_pipeWasGotByHands == true)
        {
            SceneMessenger.Instance.Send(FiremanToControlModeMessage, this, null);
        }
    }

    private void FiremanWasDropped(SceneMessage message)
    {
        // The data is the holder the fireman was dropped onto; only the two holders found in Start
        // are handled.
        GameObject arg = (GameObject)message.Data;
        if (arg == _fireplaceFiremanHolder)
        {
            SceneMessenger.Instance.Send(FiremanToWaitingModeMessage, this, null);
            SceneMessenger.Instance.Send(CarBrakeMessage, this, null);
            SceneMessenger.Instance.Send(BodyMagicMagnetActivate, this, null);
            SceneMessenger.Instance.Send(OnHideDragOutHintsMessage, this, null);
            if (_smallDoorIsClosed == true)
            {
                SceneMessenger.Instance.Send(OnShowSmallDoorHintMessage, this, null);
            }
            SceneMessenger.Instance.Send(OnShowPipeBubbleMessage, this, null);
            // Once the fireman is at the fireplace, the car crossing the fireplace trigger no
            // longer offers drag or hint changes.
            SceneMessenger.Instance.Unsubscribe(FireplaceTriggerMessage, FireplaceCarEnter);
            SceneMessenger.Instance.Unsubscribe(FireplaceTriggerExitMessage, FireplaceCarExit);
            _firemanInFireplace = true;
            StartBurning();
        }
        // Back in the car: the fireman goes passive, the car is released and the magnet is
        // switched off.
        if (arg == _carFiremanHolder)
        {
            SceneMessenger.Instance.Send(FiremanToPassiveMessage, this, null);
            SceneMessenger.Instance.Send(CarUnBrakeMessage, this, null);
            SceneMessenger.Instance.Send(BodyMagicMagnetDeactivate, this, null);
            SceneMessenger.Instance.Send(OnHideDragOutHintsMessage, this, null);
            _firemanInFireplace = false;
        }
    }

    private void StartBurning()
    {
        tk2dSprite sprite = BuildingBurnt.GetComponent<tk2dSprite>();
        // Tweens the burnt-building sprite's colour to opaque white (RGBA 1,1,1,1) linearly over
        // 10 seconds. QuenchingStarted and QuenchingStopped pause and resume it, so spraying time
        // does not count toward the 10 seconds.
        _burningTween = HOTween.To(sprite, 10f, new TweenParms().Prop("color", new PlugColor(new Color(1, 1, 1, 1))).OnComplete(BurningComplete).Ease(EaseType.Linear));
    }

    /// <summary>
    /// The losing end: it returns the fireman to the car like FireQuenched does, but leaves
    /// _sceneSuccess false and also hides the pipe bubble.
    /// </summary>
    private void BurningComplete()
    {
        SceneMessenger.Instance.Send(OnBuildingBurntMessage, this, null);
        SceneMessenger.Instance.Send(OnFiremanAllowDragMessage, this, _carFiremanHolder);
        SceneMessenger.Instance.Send(OnFiremanDropPipeMessage, this, null);
        SceneMessenger.Instance.Send(OnShowDragInHintsMessage, null);
        SceneMessenger.Instance.Send(OnHidePipeBubbleMessage, this, null);
    }

    private void FireplaceCarEnter(SceneMessage message)
    {
        SceneMessenger.Instance.Send(OnFiremanAllowDragMessage, this, _fireplaceFiremanHolder);
        SceneMessenger.Instance.Send(OnShowDragOutHintsMessage, this, null);
    }

    private void FireplaceCarExit(SceneMessage message)
    {
        // While the fireman is still in the car, leaving the trigger undoes what FireplaceCarEnter
        // offered.
        if (_firemanInFireplace == false)
        {
            SceneMessenger.Instance.Send(FiremanToPassiveMessage, this, null);
            SceneMessenger.Instance.Send(OnHideDragOutHintsMessage, this, null);
        }
    }

    private void SparrowHasFlown(SceneMessage message)
    {
        // Once the sparrow has gone, the horn stops producing scare messages.
        SceneMessenger.Instance.Unsubscribe(OnHornMessage, HornHasBeeped);
        SceneMessenger.Instance.Unsubscribe(OnSparrowFlownMessage, SparrowHasFlown);
    }

    private void HornHasBeeped(SceneMessage message)
    {
        // The sender is cast to Horn, so any other sender of the horn message would throw; the
        // horn's world position goes out as the scare data.
        SceneMessenger.Instance.Send(SparrowScareMessage, this, ((Horn)message.Sender).gameObject.transform.position);
    }

    void OnDestroy()
    {
        // Removes every subscription this component still holds, whichever handlers remain.
        SceneMessenger.Instance.Unsubscribe(this);
    }

    // Update is called once per frame
	void Update () {
	
	}
}
