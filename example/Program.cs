using System;
using UnityEngine;
using Framework;
using IapExtension;

/// <summary>
/// Loads the scene, then plays a round: the pointer is held a few seconds, a shape reaches the
/// player, and Escape exits through the SDK.
/// </summary>
public static class Program
{
    private const float FrameTime = 0.05f;

    public static int Main()
    {
        GameScene.Build();
        Host.Run(1, FrameTime);
        GameManager game = GameManager.Instance;
        Console.WriteLine("Round started, gems left: " + ShopChargeManager.Instance.GetGem());

        for (int i = 0; i < 60; i++)
        {
            Host.HoldPointer(new Vector3(2f, -2f, 0f));
            Host.Run(1, FrameTime);
        }
        Console.WriteLine("Player at " + game.player.transform.position + ", first shape at " + game.shapes[0].transform.position);

        GameObject shape = game.shapes[0].gameObject;
        shape.transform.position = game.player.transform.position;
        game.player.gameObject.SendMessage("OnTriggerEnter", shape.GetComponent<Collider>());
        Console.WriteLine("Best time: " + UnityEngine.Object.FindObjectOfType<BestTimeLabel>().GetComponent<UILabel>().text);

        Host.PressKey(KeyCode.Escape);
        Host.Run(1, FrameTime);
        Console.WriteLine(Host.Quit ? "The program quits." : "The program did not quit.");
        return Host.Quit ? 0 : 1;
    }
}
