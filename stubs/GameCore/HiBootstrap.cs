// Stand-in for the game core's entry class, not the game: GameDriver loads maingame.data and adds
// this component; it only logs that it started.
using UnityEngine;

public class HiBootstrap : MonoBehaviour
{
    void Start()
    {
        Debug.Log("HiBootstrap started");
    }
}
