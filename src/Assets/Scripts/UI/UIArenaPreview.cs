/*
 * Drives one arena thumbnail in a strip of previews, with its PreviewState naming the slot it
 * fills. On each next arena event it moves one slot toward End, and on each previous arena event
 * one slot toward Start; it destroys itself when moved past either end. Refresh sets the border
 * colour, whether the button can be clicked and an Animator trigger named after the state. Clicks
 * on the Prev or Next slot request an arena change.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// It's not an upgrade icon yet... but it kind of looks like an artifact. Needs more logic before refactoring into an upgrade icon.
/// </summary>
public class UIArenaPreview : MonoBehaviour
{
    public Text textArenaNumber;
    public Image imageThumbnail;
    public Button button;
    public Image imageBorder;
    public Color borderEnabledColor;
    public Color borderCurrentColor;
    public Color borderDisabledColor;

    /// <summary>
    /// The order matters: OnNextArena and OnPrevArena step through these values by incrementing and
    /// decrementing, and the Animator triggers use the same names.
    /// </summary>
    public enum PreviewState
    {
        Start,
        Next,
        Current,
        Prev,
        End,
    }
    
    Animator animator;
    PreviewState curState;

    void Awake()
    {
        animator = GetComponent<Animator>();
        button.onClick.AddListener(OnClicked);
    }


    void Start()
    {
        Arena.onNextArena.AddListener(OnNextArena);
        Arena.onPrevArena.AddListener(OnPrevArena);
    }


    void OnClicked()
    {
        if (curState == PreviewState.Prev)
        {
            Arena.RequestPrevArena();
        }
        else if (curState == PreviewState.Next)
        {
            Arena.RequestNextArena();
        }
    }
    

    public void SetState(int arenaNumber, Sprite spriteThumbnail, PreviewState state)
    {
        textArenaNumber.text = arenaNumber.ToString("#,##0");
        imageThumbnail.sprite = spriteThumbnail;
        // Every fifth arena number, such as 5, 10 or 15, is drawn in red.
        if (arenaNumber % 5 == 0)
        {
            textArenaNumber.color = Color.red;
        }
        curState = state;
        Refresh();
    }


    void Refresh()
    {
        // Cleared first so that only the branches below which allow a click turn it back on.
        button.interactable = false;

        switch (curState)
        {
            case PreviewState.Current:
                imageBorder.color = borderCurrentColor;
                break;
            case PreviewState.Next:
                // Next can be clicked only when the arena after the current one is within the
                // maximum index; with current 7 and maximum 7, it is drawn disabled.
                if (Arena.GetCurArenaIndex() + 1 > Arena.GetMaxArenaIndex())
                {
                    imageBorder.color = borderDisabledColor;
                }
                else
                {
                    imageBorder.color = borderEnabledColor;
                    button.interactable = true;
                }
                break;
            case PreviewState.Prev:
                // Prev can be clicked only when Arena.IsBossArena returns true.
                if (Arena.IsBossArena())
                {
                    imageBorder.color = borderEnabledColor;
                    button.interactable = true;
                }
                else
                {
                    imageBorder.color = borderDisabledColor;
                }
                break;
            default:
                imageBorder.color = borderDisabledColor;
                break;               
        }

        animator.SetTrigger(curState.ToString());
    }


    void OnNextArena()
    {
        if (curState == PreviewState.End)
        {
            DoDestroy();
            return;
        }

        // Start becomes Next, Next becomes Current, and so on, following the enum order.
        curState++;
        Refresh();
    }


    void OnPrevArena()
    {
        if (curState == PreviewState.Start)
        {
            DoDestroy();
            return;
        }

        curState--;
        Refresh();
    }


    void DoDestroy()
    {
        // The listeners are removed before destroying, so the static events stop calling this
        // object.
        Arena.onNextArena.RemoveListener(OnNextArena);
        Arena.onPrevArena.RemoveListener(OnPrevArena);
        Destroy(gameObject);
    }
}
