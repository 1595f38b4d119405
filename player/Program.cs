/*
 * Starts the game and plays it from typed commands, one a line, until quit or the end of input:
 * tap NAME, panel N, box N, key A, wait S. After the start and after each command, 5 seconds of
 * game time pass at 60 frames a second and the screen is printed.
 */
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Scene scene = new Scene();
        scene.Run(5);
        Console.WriteLine(scene.Screen());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            if (words[0] == "quit") break;
            string argument = words.Length > 1 ? words[1] : "";
            bool number = int.TryParse(argument, out int n);
            if (words[0] == "tap") scene.Tap(argument);
            else if (words[0] == "panel" && number) scene.Panel(n);
            else if (words[0] == "box" && number) scene.Box(n);
            else if (words[0] == "key" && argument == "A") scene.Key(KeyCode.A);
            else if (words[0] == "wait" && float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float s)) scene.Run(s);
            else Console.WriteLine("commands: tap NAME | panel N | box N | key A | wait S | quit");
            scene.Run(5);
            Console.WriteLine(scene.Screen());
        }
    }
}
