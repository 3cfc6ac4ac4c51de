using UnityEngine;
using Framework;

public class MainScene : MonoBehaviour
{
    // Use this for initialization
    void InitGame()
    {
        UnitySingleton<GameManager>.Instance.GameInit();
    }

    // Update is called once per frame
    void Update()
    {

    }

    // Use this for initialization
    void Start()
    {
	    // Runs in Start, so every scene object's Awake has already run.
	    InitGame();
    }
}
