using System;
using System.Linq;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using Quasar.GameUtils.Farseer;
using Quasar.GameUtils.Farseer.Items;

// Loads Content/Room.xml into a world, prints its bodies and how many debug lines they make.
var world = new World(Vector2.Zero);
foreach (Body body in PhysicsSceneLoader.LoadPhysicsScene("Room", world))
{
    var shapes = body.FixtureList.Cast<Fixture>().Select(f => f.Shape.ShapeType);
    Console.WriteLine($"{body.UserData}: {string.Join(", ", shapes)}");
}

var debug = new DebugFarseer(world);
debug.Update();
Console.WriteLine($"DebugFarseer draws {debug.Meshes[0].PrimitiveCount} lines");
