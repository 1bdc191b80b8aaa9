/*
 * Component whose Start method is empty, so it does no work.
 */
using UnityEngine;
using BelbeRia;
using BelbeRia.Gaia;

public class UIButtonLiveLeaderboard : MonoBehaviour
{
    void Start()
    {
    }
}
