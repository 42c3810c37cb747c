// The start of the space shooter: does the engine's part and no more (see README.md).
using System;
using Godot;

ShooterStart.Register();
ShooterStart.Start();
Host.Run(Console.In);
