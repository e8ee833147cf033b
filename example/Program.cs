// Starts the game: the scene, then one typed command a line and the screen after each, until the input ends
// or the game quits. The arguments are the layout files (principal.files).
using System;
using UnityEngine;

Escena escena = new Escena("playerprefs.txt", args);
escena.Frames(Escena.frames);
Console.Write(escena.ScreenText());
string line;
while (!Application.quitting && (line = Console.ReadLine()) != null)
{
    if (!escena.Do(line))
        Console.WriteLine("commands: click TEXT | tile N | drag DX DY | esc | send NAME");
    escena.Frames(Escena.frames);
    Console.Write(escena.ScreenText());
}
