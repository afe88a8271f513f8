using System;
using UnityEngine;

// The host's example: builds the scene, runs its first frame, then takes typed commands from
// standard input and prints what a player would see after each.
Scene scene = new Scene();
Host.Frame(Commands.Step);
Console.WriteLine(Commands.Usage);
Console.WriteLine(Commands.Describe(scene));

string line;
while ((line = Console.ReadLine()) != null)
{
    if (line.Trim().Length == 0)
    {
        continue;
    }
    if (!Commands.Run(scene, line))
    {
        Console.WriteLine("nothing to do for: " + line + "\n" + Commands.Usage);
    }
    Console.WriteLine(Commands.Describe(scene));
}

// The engine saves PlayerPrefs when the application quits.
PlayerPrefs.Save();
