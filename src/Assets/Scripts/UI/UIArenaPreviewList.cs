/*
 * Builds the strip of arena previews around the current arena and adds one at the far end whenever
 * the arena changes. Each UIArenaPreview shifts its own slot and removes itself. Every preview is
 * cloned from a template under the same parent and given an arena number, a background thumbnail
 * and a starting state.
 */
using UnityEngine;

public class UIArenaPreviewList : MonoBehaviour
{

    public GameObject arenaPreviewTemplate;
    public ArenaBackground arenaBackground;

	void Start ()
    {
        // Arena numbers start at 1, so the End and Prev slots are filled only when those earlier
        // numbers exist; at arena 2 only Prev, for arena 1, is added.
        if (Arena.GetCurArenaIndex() > 2)
        {
            CreateArenaPreview(Arena.GetCurArenaIndex() - 2, UIArenaPreview.PreviewState.End);
        }
        if (Arena.GetCurArenaIndex() > 1)
        {
            CreateArenaPreview(Arena.GetCurArenaIndex() - 1, UIArenaPreview.PreviewState.Prev);
        }

        CreateArenaPreview(Arena.GetCurArenaIndex(), UIArenaPreview.PreviewState.Current);
        // Next and Start are always created; each preview's own Refresh decides whether it can be
        // clicked.
        CreateArenaPreview(Arena.GetCurArenaIndex() + 1, UIArenaPreview.PreviewState.Next); 
        CreateArenaPreview(Arena.GetCurArenaIndex() + 2, UIArenaPreview.PreviewState.Start);

        Arena.onNextArena.AddListener(OnNextArena);
        Arena.onPrevArena.AddListener(OnPrevArena); 
    }


    void CreateArenaPreview(int arenaNumber, UIArenaPreview.PreviewState state)
    {

        arenaPreviewTemplate.SetActive(true);
        GameObject go = GameObject.Instantiate(arenaPreviewTemplate);
        go.transform.SetParent(arenaPreviewTemplate.transform.parent, false);
        // Each background covers ten arenas and the list wraps around: arena 23 gives floor(22 /
        // 10) = 2, and with three backgrounds arena 35 gives 3 % 3 = 0.
        int backgroundNum = Mathf.FloorToInt((arenaNumber - 1) / 10f);
        backgroundNum %= arenaBackground.arenaInfos.Length;
        ArenaBackground.ArenaInfo arenaInfo = arenaBackground.arenaInfos[backgroundNum];
        UIArenaPreview previewData = go.GetComponent<UIArenaPreview>();
        previewData.SetState(arenaNumber, arenaInfo.thumbnail, state);
        arenaPreviewTemplate.SetActive(false);
    }

    void OnNextArena()
    {
        // Adds a new Start preview two past the current index, filling the slot that the existing
        // previews shifted away from.
        CreateArenaPreview(Arena.GetCurArenaIndex() + 2, UIArenaPreview.PreviewState.Start); 
    }


    void OnPrevArena()
    {
        int arenaNumber = Arena.GetCurArenaIndex() - 2;

        // Nothing is added when the arena two back would be below 1.
        if (arenaNumber < 1)
            return;


        CreateArenaPreview(arenaNumber, UIArenaPreview.PreviewState.End);
        
    }
}
