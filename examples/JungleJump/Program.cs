// The start of the platformer: does the engine's part and no more (see README.md).
using System;
using Godot;

GD.Print("godotsharp_game_main_init: ", JungleJumpStart.Boot());
JungleJumpStart.Register();
JungleJumpStart.Tree.Root.AddChild(new Game());
Host.Run(Console.In);
