// The start: does the Unity player's part for the scripts in src/, one frame after each command read.
using System;
using System.Linq;
using UnityEngine;

int[] screen = args.Length == 2 && args[0] == "--screen" ? args[1].Split('x').Select(int.Parse).ToArray() : new[] { 1080, 1920 };
Runner runner = new Runner(screen[0], screen[1]);
string line;
while ((line = Console.ReadLine()) != null && runner.Run(line)) { }
PlayerPrefs.Save();
