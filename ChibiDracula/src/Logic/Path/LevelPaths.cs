/*
 * Holds the walkability grid of a stage and answers path queries on it. The constructor classifies
 * each tile from the Collision shapes, and UpdatePaths can change cell types later. GetPath runs
 * A* over that grid and then shortens the result with TryTileCast line checks. Both the search and
 * the line checks read the shared cellPaths array.
 */
using System;
using ChibiDracula.Logic.Stage;
using Quasar.Global;
using Quasar.Xml.Tiled;

namespace ChibiDracula.Logic.Path;

internal class LevelPaths
{
    		private SpatialAStar<CellPath, SearchParameters> aStar;

		private CellPath[,] cellPaths;

        	public System.Collections.Generic.List<Int2> GetPath(Int2 start, Int2 finish)
		{
			// A failed search yields a one-cell path holding just the start, which is returned as
			// is.
			System.Collections.Generic.List<Int2> path = aStar.Search(start, finish, SearchParameters.Walkable);
			if (path == null)
			{
				path = new System.Collections.Generic.List<Int2>();
				path.Add(start);
			}
			if (path.Count <= 1)
			{
				return path;
			}
			if (path.Count > 1 && path[0] == start)
			{
				Microsoft.Xna.Framework.Vector2 vector = path[1].ToVector2() - start.ToVector2();
				float distanceFromStart = vector.LengthSquared();
				vector = path[1].ToVector2() - path[0].ToVector2();
				float distanceFromFirst = vector.LengthSquared();
				if (distanceFromStart < distanceFromFirst)
				{
					path.RemoveAt(0);
				}
			}
			// From each kept point, scan backward from the path's end for the farthest point
			// reachable by a straight walkable line, keep it and jump there. For example,
			// [A,B,C,D] where A can reach D becomes [A,D].
			System.Collections.Generic.List<Int2> optimized = new System.Collections.Generic.List<Int2>(path.Count);
			optimized.Add(path[0]);
			for (int i = 0; i < path.Count - 1; )
			{
				bool added = false;
				for (int j = path.Count - 1; j > i && !added; j--)
				{
					if (path[i] != path[j] && TryTileCast(path[i], path[j], viewOnly: false))
					{
						optimized.Add(path[j]);
						i = j;
						added = true;
					}
				}
			}
			return (optimized.Count < path.Count) ? optimized : path;
		}

		/// <summary>
		/// Covers the half-open range from lowerLeft to topRight, so topRight's own row and column
		/// are not changed. No bounds check is made.
		/// </summary>
		public void UpdatePaths(Int2 lowerLeft, Int2 topRight, CellType type)
		{
			for (int i = lowerLeft.X; i < topRight.X; i++)
			{
				for (int j = lowerLeft.Y; j < topRight.Y; j++)
				{
					cellPaths[i, j].Type = type;
				}
			}
		}

		public bool TileValidAndEmpty(Int2 tile, SearchParameters param)
		{
			// Cells outside the grid count as not walkable or viewable.
			if (!GameMath.Between(0, cellPaths.GetLength(0) - 1, tile.X) || !GameMath.Between(0, cellPaths.GetLength(1) - 1, tile.Y))
			{
				return false;
			}
			return cellPaths[tile.X, tile.Y].IsWalkable(param);
		}

		/// <summary>
		/// Walks a Bresenham-style line over the grid. Axes are swapped for steep lines and
		/// endpoints are ordered so x increases, and each cell is mapped back through steep before
		/// it is tested. The column at x0 and the one at x1 are not tested, so only cells between
		/// the endpoints are checked.
		/// </summary>
		public bool TryTileCast(Int2 source, Int2 destination, bool viewOnly)
		{
			if (source == destination)
			{
				return true;
			}
			bool steep = Math.Abs(destination.Y - source.Y) > Math.Abs(destination.X - source.X);
			int x0 = source.X;
			int x1 = destination.X;
			int y0 = source.Y;
			int y1 = destination.Y;
			if (steep)
			{
				int t = x0;
				x0 = y0;
				y0 = t;
				t = x1;
				x1 = y1;
				y1 = t;
			}
			if (x0 > x1)
			{
				int t = x0;
				x0 = x1;
				x1 = t;
				t = y0;
				y0 = y1;
				y1 = t;
			}
			int deltax = x1 - x0;
			int deltay = Math.Abs(y1 - y0);
			SearchParameters p = (viewOnly ? SearchParameters.Viewable : SearchParameters.Walkable);
			if (x0 == x1)
			{
				int sx = x0;
				for (int i = Math.Min(y0, y1); i != Math.Max(y0, y1); i++)
				{
					if (!TileValidAndEmpty(new Int2(steep ? i : sx, steep ? sx : i), p))
					{
						return false;
					}
				}
			}
			else if (deltax == deltay)
			{
				// On exact diagonals, both side neighbours of each step are tested besides the
				// cell itself. Walking needs both to be free so corners cannot be cut, while
				// viewing needs only one.
				int sy = y0;
				int ystep = ((y0 < y1) ? 1 : (-1));
				for (int sx = x0; sx < x1; sx++)
				{
					if (sx != x0 && !TileValidAndEmpty(new Int2(sx, sy), p))
					{
						return false;
					}
					bool yStepFree = TileValidAndEmpty(new Int2(sx, sy + ystep), p);
					bool xStepFree = TileValidAndEmpty(new Int2(sx + 1, sy), p);
					if (viewOnly)
					{
						if (!yStepFree && !xStepFree)
						{
							return false;
						}
					}
					else if (!yStepFree || !xStepFree)
					{
						return false;
					}
					sy += ystep;
				}
			}
			else
			{
				// Example (0,0)→(4,1): deltaerr is 0.25, so at sx=1 error is 0.25 and (1,1) is
				// tested too. Error then reaches 0.5, y steps and error drops to −0.5, so at sx=2
				// and sx=3 the cell back at y=0 is also tested.
				float error = 0f;
				float deltaerr = Math.Abs((float)deltay / deltax);
				int ystep = ((y0 < y1) ? 1 : (-1));
				int sy = y0;
				for (int sx = x0; sx != x1; sx++)
				{
					if (sx != x0 && !TileValidAndEmpty(new Int2(steep ? sy : sx, steep ? sx : sy), p))
					{
						return false;
					}
					if (error >= 0.1f && !TileValidAndEmpty(new Int2(steep ? sy + ystep : sx, steep ? sx : sy + ystep), p))
					{
						return false;
					}
					if (error <= -0.1f && !TileValidAndEmpty(new Int2(steep ? sy - ystep : sx, steep ? sx : sy - ystep), p))
					{
						return false;
					}
					error += deltaerr;
					if (error >= 0.5f)
					{
                        sy += ystep;
                        error -= 1f;
					}
				}
			}
			return true;
		}

		public LevelPaths(ChibiDracula.Logic.Stage.Stage stage)
		{
			// Without a Collision shape layer the constructor returns early and both fields stay
			// null.
			if (!(stage.Level.GetLayer("Collision") is ShapeLayer shapesLayer))
			{
				return;
			}
			int tilesx = stage.Level.TileCount.X;
			int tilesy = stage.Level.TileCount.Y;
			cellPaths = new CellPath[tilesx, tilesy];
			for (int y = 0; y < tilesy; y++)
			{
				for (int x = 0; x < tilesx; x++)
				{
					// Each tile is sampled at its centre pixel. The first shape containing that
					// point decides the type: Viewable if the shape is named "Viewable", Blocked
					// otherwise. Tiles in no shape are Walkable.
					Int2 mid = new Int2(x * stage.Level.TileSize.X, y * stage.Level.TileSize.Y);
					mid += new Int2(stage.Level.TileSize.X / 2, stage.Level.TileSize.Y / 2);
					foreach (Shape shape in shapesLayer.Shapes)
					{
						bool isViewable = shape.Name != null && shape.Name == "Viewable";
						if (shape.IsInsideRect(mid))
						{
							cellPaths[x, y] = new CellPath(isViewable ? CellType.Viewable : CellType.Blocked);
							break;
						}
					}
					if (cellPaths[x, y] == null)
					{
						cellPaths[x, y] = new CellPath(CellType.Walkable);
					}
				}
			}
			aStar = new SpatialAStar<CellPath, SearchParameters>(cellPaths);
		}
}
