using System;
using UnityEngine;

// Starts the single-player level on the engine stand-in: builds the scene, runs frames until the
// level is generated, plays a few seconds of scripted input and prints what the HUD shows.
public static class Program
{
    public static void Main(string[] args)
    {
        UnityEngine.Random.InitState(args.Length > 0 ? int.Parse(args[0]) : 7);
        LevelScene level = LevelScene.Build();
        // The stand-in has no collision response, so the floor's part is to hold the player's height.
        level.body.constraints = RigidbodyConstraints2D.FreezePositionY | RigidbodyConstraints2D.FreezeRotation;
        Engine.RunUntil(() => level.generation.finishedGen, 20f);
        Engine.Frame();

        Console.WriteLine("Rooms (top row first):");
        for (int y = 35; y > 0; y -= 10)
        {
            string row = "";
            for (int x = 5; x < 40; x += 10)
            {
                Collider2D room = Physics2D.OverlapCircle(new Vector2(x, y), 1, LevelScene.Mask(LevelScene.RoomLayer));
                bool exit = room != null && room.transform.Find("Exit").gameObject.activeSelf;
                row += (room == null ? "-" : room.name.Replace("(Clone)", "")).PadRight(5) + (exit ? "*" : " ") + " ";
            }
            Console.WriteLine("  " + row);
        }
        Console.WriteLine("Player starts at " + level.player.transform.position);

        Input.Hold("Horizontal", 1);
        Engine.Run(1.5f);
        Input.Release("Horizontal");
        Input.Press("Jump");
        Engine.Run(0.5f);
        Input.Hold("Horizontal", -1);
        Engine.Run(1f);
        Input.Release("Horizontal");
        Engine.Run(1f);

        Console.WriteLine("Player after input at " + level.player.transform.position);
        int hearts = 0;
        for (int i = 0; i < level.healthParent.childCount; i++)
            hearts += level.healthParent.GetChild(i).name.StartsWith("Heart") ? 1 : 0;
        Console.WriteLine("Coins: " + level.coinText.text + " / " + level.maxCoinText.text);
        Console.WriteLine("Health: " + hearts + " of " + level.healthParent.childCount + " hearts");
        Console.WriteLine("Mana: " + level.manaText.text);
        Console.WriteLine("Time: " + level.timerText.text);
        Console.WriteLine("Objective: " + level.objectiveText.text);
    }
}
