// The start: plays the engine's part. Its arguments are the host settings (isFlipMode, isRepeatable, and coop for
// a human player 3); it runs the map script and prints what the script set up.
using System;
using System.Linq;

RandomMap.Variables["isFlipMode"] = args.Contains("isFlipMode");
RandomMap.Variables["isRepeatable"] = args.Contains("isRepeatable");
if (args.Contains("coop"))
{
    RandomMap.HumanPlayers.Add(3);
}

new RMScript().Main();

RandomMap.Calls.ForEach(Console.WriteLine);
foreach (var team in RandomMap.Teams)
{
    Console.WriteLine($"player {team.Key}: team {team.Value}");
}

foreach (Unit unit in RandomMap.Units)
{
    Console.WriteLine($"unit {unit.ID}: player {unit.Player} {unit.Name} at ({unit.X:0.##}, {unit.Z:0.##}) m");
}

foreach (Trigger trigger in RandomMap.Triggers)
{
    Console.WriteLine($"trigger {trigger.ID} {trigger.Name} active={trigger.Active} " +
                      $"runImmediately={trigger.RunImmediately} loop={trigger.Loop}");
    trigger.Conditions.ForEach(condition => Console.WriteLine("  if " + condition));
    trigger.Effects.ForEach(effect => Console.WriteLine("  do " + effect));
}
