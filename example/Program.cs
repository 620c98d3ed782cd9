// The start: plays Unity's part for the game. Loads scene 0 and takes one command a line:
// flap, pause, wait S, restart.
using System;
using System.Globalization;
using CyvoNor.Example;
using Rewired;
using UnityEngine;

// Runs the game from the console: registers and loads the splash scene, then reads one command per
// line until input ends. Flap and pause press input actions, wait runs frames, and restart replays
// the loaded game. After each accepted command it prints the game time, plus the score, ship
// height, active segment count and ship state once the game scene exists.
Scenes.Register();
Host.Load( 0 );
var input = ReInput.players.GetPlayer( 0 );
Console.WriteLine( "Commands: flap, pause, wait S (seconds), restart" );
string line;
while ( ( line = Console.ReadLine() ) != null )
{
    var words = line.Split( ' ', StringSplitOptions.RemoveEmptyEntries );
    if ( words.Length == 1 && words[0] == "flap" )
    {
        // A press reads as down only in the next frame, so it takes effect once a following wait
        // runs frames.
        input.Press( "Flap" );
    }
    else if ( words.Length == 1 && words[0] == "pause" )
    {
        input.Press( "Pause" );
    }
    else if ( words.Length == 2 && words[0] == "wait" && float.TryParse( words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds ) )
    {
        // Runs round(S × 60) frames; for example, wait 0.5 runs 30 frames.
        Scenes.Run( seconds );
    }
    else if ( words.Length == 1 && words[0] == "restart" && Scenes.Game != null )
    {
        Scenes.Game.Restart();
    }
    else
    {
        Console.WriteLine( $"Not a command here: '{line}' (flap, pause, wait S, or restart once the game is loaded)" );
        // Skips the status print for unknown input.
        continue;
    }

    var game = Scenes.Game;
    if ( game == null )
    {
        Console.WriteLine( $"t={Time.time:F2}s splash" );
        continue;
    }

    var ship = game.Player.gameObject;
    Console.WriteLine( $"t={Time.time:F2}s score={game.Score.score} height={ship.transform.position.y:F2} segments={game.ActiveSegments().Count} {( ship.activeSelf ? "alive" : "dead" )}" );
}
