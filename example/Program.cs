// The start: builds the scene, prints the screen, then takes one command a line until quit or the
// end of input, printing the screen after each.
using System;

var scene = new Scene();
Console.WriteLine(scene.Screen());
for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";) {
    scene.Command(line.Trim());
    Console.WriteLine(scene.Screen());
}
