using UnityEngine;

/// <summary>
/// Lists controller controls show, hide of information board.
/// </summary>
public class ListController : MonoBehaviour
{
    [SerializeField] private GameObject _background;
    [SerializeField] private GameObject _body;
    [SerializeField] private GameObject[] _missions;
    [SerializeField] private string _missionComplete = "missionComplete";
    [SerializeField] private string _resetProgress = "resetProgress";

    protected void Awake()
    {
        _background.SetActive(false);
        _body.SetActive(false);
    }

    protected void Start()
    {
    }

    private void OnEnable()
    {
        SceneMessenger.Instance.Subscribe(_missionComplete, MissionComplete);
        SceneMessenger.Instance.Subscribe(_resetProgress, ResetProgress);
    }

    private void OnDisable()
    {
        // Drops every subscription this object holds, both messages at once.
        SceneMessenger.Instance.Unsubscribe(this);
    }

    private void OnDestroy()
    {
        SceneMessenger.Instance.Unsubscribe(this);
    }

    private void MissionComplete(SceneMessage message)
    {
        //diplaying the statistics
        _background.SetActive(true);
        _body.SetActive(true);

        foreach (GameObject puzzle in _missions)
        {
            //getting the children
            Transform stars = puzzle.transform.GetChild(0); //row of stars
            int wasDone = PlayerPrefs.GetInt(puzzle.name, 0); //0 - not done, 1 - is done

            // The current level's star fades in only when the message carries true; the other
            // stars show their saved state.
            if (puzzle.name == Application.loadedLevelName)
            {
                // Data must be a boxed bool; any other non-null type throws on the cast.
                if (message != null && message.Data != null && (bool) message.Data)
                {
                    //turn the star visisble gradually
                    stars.transform.GetChild(0).GetComponent<tk2dSpriteAnimator>().Play("StarFadeIn");

                    //save where we are, so we can load an appropriate mission list next time
                    PlayerPrefs.SetInt(Application.loadedLevelName, 1);
                }
            }
            else if (wasDone == 1)
            {
                stars.transform.GetChild(0).GetComponent<tk2dSpriteAnimator>().Play("StarActive");
            }
        }
    }

    /// <summary>
    /// Resets progress.
    /// </summary>
    /// <param name="message">Scene message to handle.</param>
    protected void ResetProgress(SceneMessage message)
    {
        foreach (GameObject puzzle in _missions)
        {
            // Keys are the mission object names, the same keys MissionComplete reads and writes.
            PlayerPrefs.SetInt(puzzle.name, 0);
        }

        // Saved at once so a reset survives a crash.
        PlayerPrefs.Save();
    }
}
