// Starts the game on the engine stand-in and reads typed commands, one a line, until quit or the
// end of input. The first argument names the first scene ("Main Scene" by default; "Profiler
// Scene" runs the two development tools).
using System;
using UnityEngine;

var host = new Host(args.Length > 0 ? args[0] : Scenes.Main);
string line;
while (!Engine.QuitRequested && (line = Console.ReadLine()) != null && host.Execute(line)) { }
return Engine.Errors == 0 ? 0 : 1;
