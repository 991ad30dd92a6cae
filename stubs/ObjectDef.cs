// Stand-in for the game's random-map engine: it records what a map script sets up instead of building a game.
using System.Collections.Generic;

public class ObjectDef
{
    private readonly List<(string proto, int count, float scatter)> items = new List<(string, int, float)>();
    private readonly List<Unit> placed = new List<Unit>();
    private float angle;

    public ObjectDef(string name)
    {
    }

    public void AddItem(string proto, int count, float scatterMetres) => items.Add((proto, count, scatterMetres));

    public void SetSpecificPlacementAngle(float radians) => angle = radians;

    // Places each item's count of units for the player, each a new unit named through the player's replacements.
    public void PlaceAtLoc(int player, float xFraction, float zFraction, int times)
    {
        for (int t = 0; t < times; t++)
        {
            foreach (var item in items)
            {
                for (int i = 0; i < item.count; i++)
                {
                    string name = RandomMap.Replacements.GetValueOrDefault((player, item.proto), item.proto);
                    Unit unit = new Unit(RandomMap.Units.Count, player, name, xFraction * RandomMap.MapSizeX,
                                         zFraction * RandomMap.MapSizeZ, angle, item.scatter);
                    RandomMap.Units.Add(unit);
                    placed.Add(unit);
                }
            }
        }
    }

    public int GetUnitPlacedOfPlayer(int player) => placed.Find(u => u.Player == player)?.ID ?? -1;

    public int GetNumberUnitsPlaced() => placed.Count;

    public int GetUnitPlaced(int index) => placed[index].ID;
}
