/*
 * Builds one stage entity from a Tiled map shape, picking the class by layer name, then by shape
 * kind (polygon, ellipse or other), then by shape name. Polygons become path-following entities
 * through ParsePath. Ellipses become entities that stay in place, take a rotation list from the
 * shape's Type and are placed at the shape's centre. Most other shapes become entities placed at
 * the centre of the shape's box. A layer name that no case matches returns null, so callers get no
 * entity for it.
 */
using System.Collections.Generic;
using ChibiDracula.Logic.Stage.Entities;
using ChibiDracula.Logic.Stage.Entities.NPCs;
using Microsoft.Xna.Framework;
using Quasar.Global;
using Quasar.Xml.Tiled;

namespace ChibiDracula.Logic.Stage
{
	static class EntityFactory
	{
		/// <summary>
		/// A null or empty Type gives an empty list; otherwise the Type string is parsed as a list
		/// of integers.
		/// </summary>
		private static List<int> ParseRotationList(Shape shape)
		{
			List<int> rotations = new List<int>();
			if (shape.Type != null && shape.Type.Length > 0)
			{
				GameMath.ParseIntList(shape.Type, rotations, false);
			}
			return rotations;
		}

		/// <summary>
		/// The rotation defaults to 3 when the shape has no "Exit" property, and 3 is also passed
		/// to ParseInt as its second argument.
		/// </summary>
		private static int ParseRotation(Shape shape)
		{
			string exitChange;
			int rotation = 3;
			if (shape.Properties.TryGetValue("Exit", out exitChange))
			{
				rotation = GameMath.ParseInt(exitChange, 3);
			}
			return rotation;
		}

		/// <summary>
		/// Polygon points are relative to the shape's position, so each point is offset into map
		/// space; for example, position (100,50) with point (10,-5) gives (110,45).
		/// </summary>
		private static List<Vector2> ParsePath(Polygon pathShape)
		{
			List<Vector2> result = new List<Vector2>(pathShape.Points.Length);
			for (int i = 0; i < pathShape.Points.Length; i++)
			{
				result.Add(new Vector2(pathShape.Position.X + pathShape.Points[i].X, pathShape.Position.Y + pathShape.Points[i].Y));
			}

			// When the last point repeats the first, as in a closed polygon, the duplicate is
			// dropped so the path does not hold the same point twice in a row. A path with a
			// single point is kept as it is.
			if (result.Count > 1 && result[0] == result[result.Count - 1])
			{
				result.RemoveAt(result.Count - 1);
			}

			return result;
		}

		public static Entity Create(Stage stage, ShapeLayer layer, Shape shape)
		{
			Entity ent = null;
			// Most entities are placed at position + halfSize, which is the centre of the shape's
			// box.
			Vector2 position = shape.Position;
			Vector2 halfSize = new Vector2(shape.Size.X * 0.5f, shape.Size.Y * 0.5f);

			switch (layer.Name)
			{
				case "Doors":
					// A door is locked only when the shape's name is exactly "Locked".
					ent = new Door(stage, position + halfSize, shape.Size, shape.Name == "Locked");
					break;
				case "Signs":
					ent = new Sign(stage, position + halfSize, shape.Size, shape.Name);
					break;
				case "Obstacles":
				case "Enemies":
					Polygon pathShape = shape as Polygon;
					

					if (pathShape != null)
					{
						switch (shape.Name)
						{
							case "Hunter":
								ent = new RandomPatrolEnemy(stage, ParsePath(pathShape));
								break;
							case "Ranged":
								ent = new RangedPatrolEnemy(stage, ParsePath(pathShape));
								break;
							default:
								// Any other polygon name, apart from "Fast", gives a plain
								// PatrolEnemy.
								if (shape.Name == "Fast")
								{
									ent = new FastPatrolEnemy(stage, ParsePath(pathShape));
								}
								else
								{
									ent = new PatrolEnemy(stage, ParsePath(pathShape));
								}
								break;
						}
					}
					else
					{
						Ellipse ellipseShape = shape as Ellipse;
						if (ellipseShape != null)
						{
							switch (shape.Name)
							{
								case "Ranged":
									ent = new RangedRotateViewEnemy(stage, position + halfSize, ParseRotationList(shape));
									break;
								case "Stun":
									// The stun radius is the larger half-extent; for example, a
									// 64x32 ellipse gives a radius of 32.
									ent = new StunArea(stage, position + halfSize, halfSize.X > halfSize.Y ? halfSize.X : halfSize.Y);
									break;
								default:
									if (shape.Name == "Fast")
									{
										ent = new FastRotateViewEnemy(stage, position + halfSize, ParseRotationList(shape));
									}
									else
									{
										ent = new RotateViewEnemy(stage, position + halfSize, ParseRotationList(shape));
									}
									break;
							}
						}
						else
						{
							switch (shape.Name)
							{
								case "Clock":
									// A clock reads its turns value from the shape's Type, passing
									// 15000 as the second argument to ParseInt.
									var turns = GameMath.ParseInt(shape.Type, 15000);
									ent = new Clock(stage, position + halfSize, turns);
									break;
								default:
									ent = new Cat(stage, position + halfSize);
									break;
							}
						}
					}
					break;
				case "Hideouts":
					switch (shape.Name)
					{
						case "TrapDoor":
							string tag = "Default";
							// A trap door without a "Tag" property uses the tag "Default".
							if (shape.Properties.ContainsKey("Tag"))
							{
								tag = shape.Properties["Tag"];
							}

							ent = new TrapDoor(stage, position + halfSize, shape.Type, tag);
							break;
						case "Exit":
							ent = new ExitHideout(stage, position + halfSize, shape.Type, shape.Size);
							break;
						default:
							// Plain hideouts take their rotation from the "Exit" property through
							// ParseRotation.
							ent = new Hideout(stage, position + halfSize, shape.Size, shape.Type, ParseRotation(shape), true);
							break;
					}
					break;
				case "Pickables":
					{
						// An unrecognised pickable name becomes a coin, and the power-up kind is
						// read only for Power pickables.
						PickableType pickType = PickableEntity.ParseType(shape.Name);
						PowerUp pickUp = PowerUp.None;
						if (pickType == PickableType.Power)
						{
							pickUp = PickableEntity.ParsePowerUp(shape.Type);
						}

						new Vector2(stage.Level.TileSize.X * GameMath.Random.NextFloat(-0.5f, 0.5f),
							stage.Level.TileSize.Y * GameMath.Random.NextFloat(-0.5f, 0.5f));

						ent = new PickableEntity(stage, position + halfSize, shape.Size, pickType, pickUp);
					}
					break;
				case "Player":
					// The player index comes from the stage parameters, not from the shape.
					ent = new Player(stage, stage.Parameters.PlayerIndex, position + halfSize);
					break;
				case "Victims":
					Polygon polyShape = shape as Polygon;
					if (polyShape != null)
					{
						switch (shape.Name)
						{
							case "Scared":
								ent = new RunawayVictim(stage, ParsePath(polyShape), ParseRotationList(shape));
								break;
							case "Sleepy":
								ent = new SleepWalkerVictim(stage, ParsePath(polyShape));
								break;

							default:
								ent = new PatrolVictim(stage, ParsePath(polyShape));
								break;
						}
					}
					else
					{
						Ellipse ellipseShape = shape as Ellipse;
						if (ellipseShape != null)
						{
							ent = new RotateViewVictim(stage, position + halfSize, ParseRotationList(shape));
						}
						else
						{
							// Idle victims sit at the horizontal centre of the shape's top edge
							// rather than at its centre.
							ent = new IdleVictim(stage, position + new Vector2(halfSize.X, 0.0f));
						}
					}
					break;
			}

			return ent;
		}
	}
}
