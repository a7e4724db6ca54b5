/*
 * Builds a glowing dotted overlay of an NPC's patrol route. The patrol points become cells linked
 * in a closed loop, and the stage's pathfinder expands each distinct leg into a cell path. Dots
 * are spaced along every step of those paths, and each patrol cell gets a larger marker; all of
 * them go into one rectangle mesh. The item hides itself once its NPC dies or starts being eaten.
 */
using System.Collections.Generic;
using ChibiDracula.Logic.Stage;
using ChibiDracula.Logic.Stage.Behaviors;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar;
using Quasar.Global;
using Quasar.Meshes;
using Quasar.Shaders;
using Quasar.Textures;

namespace ChibiDracula.Items.Game
{
    internal class PatrolPathItem : RenderItem
    {
        public PatrolPathItem(NPCEntity ent, PatrolBehavior behavior)
        {
            var cellPairs = new List<KeyValuePair<Int2, Int2>>();
            var paths = new List<List<Int2>>();
            var cells = new List<Int2>();

            Int2 pointA, pointB;
            KeyValuePair<Int2, Int2> pair;
            KeyValuePair<Int2, Int2> reversePair;
            List<Int2> currentPath;

            Logic.Stage.Stage stage = behavior.Character.Stage;

            for (int i = 0; i < behavior.PatrolPoints.Count; ++i)
            {
                pointA = stage.WorldPosToCell(behavior.PatrolPoints[i]);

                if (i < behavior.PatrolPoints.Count - 1)
                {
                    pointB = stage.WorldPosToCell(behavior.PatrolPoints[i + 1]);
                }
                else
                {

                    // The last point links back to the first, closing the loop; with a single
                    // patrol point both ends are the same cell and the leg is skipped.
                    pointB = stage.WorldPosToCell(behavior.PatrolPoints[0]);
                }

                if (pointA == pointB) continue;

                if (!cells.Contains(pointA))
                {
                    cells.Add(pointA);
                }

                pair = new KeyValuePair<Int2, Int2>(pointA, pointB);
                reversePair = new KeyValuePair<Int2, Int2>(pointB, pointA);

                // A leg already taken in either direction is not pathed twice, so a route A to B
                // to A yields one path.
                if (cellPairs.Contains(pair) || cellPairs.Contains(reversePair))
                    continue;

                cellPairs.Add(pair);

                currentPath = stage.Paths.GetPath(pointA, pointB);

                paths.Add(currentPath);
            }

            List<Vector2> positions = new List<Vector2>();

            const float DISTANCE_BETWEEN = 2;

            foreach (var path in paths)
            {
                for (int i = 0; i < path.Count - 1; ++i)
                {
                    var cellA = stage.CellToWorldPos(path[i]);
                    var cellB = stage.CellToWorldPos(path[i + 1]);

                    if (cellA == cellB) continue;

                    float distance = Vector2.Distance(cellA, cellB);

                    // Dots per step scale with the step's length in tile widths. A step as long as
                    // one tile width gives 2, and the j loop then places one dot at the midpoint;
                    // the step's end cells get no dot from this loop.
                    int numOfPositions = (int)((distance * DISTANCE_BETWEEN) / stage.Level.TileSize.X);

                    for (int j = 1; j < numOfPositions; ++j)
                    {
                        positions.Add(Vector2.Lerp(cellA, cellB, (float)j / numOfPositions));
                    }

                }
            }
            // Capacity covers every dot plus one marker per cell.
            var rectMesh = new RectangleListMesh(positions.Count + cells.Count, TextureManager.Textures["Glow"]);
            rectMesh.FirstMaterial.SetForcedAlpha(true);
            rectMesh.Shader = ShaderManager.Shaders["SimpleAdd"];
            rectMesh.Alpha = 0.75f;

            addMesh(rectMesh);

            RectangleListMesh.RectangleData rectData = new RectangleListMesh.RectangleData();
            rectData.Diffuse = Vector4.One;
            rectData.Rotation = 0;

            rectData.Size = new Vector2(stage.Level.TileSize.X * 0.25f, stage.Level.TileSize.Y * 0.14f);
            foreach (var position in positions)
            {
                rectData.Position = new Vector3(position.X, position.Y, 50);
                rectMesh.AddRectangle(ref rectData);
            }
            // Patrol cells get bigger markers than the path dots, drawn at the same depth of 50.
            rectData.Size = new Vector2(stage.Level.TileSize.X * 0.35f, stage.Level.TileSize.Y * 0.19f);

            foreach (var cell in cells)
            {
                rectData.Position = new Vector3(stage.CellToWorldPos(cell), 50);
                rectMesh.AddRectangle(ref rectData);
            }
            rectMesh.UpdateData();

            ent.OnStateChange += OnStateChange;
        }

        private void OnStateChange(Entity obj)
        {
            var ent = obj as NPCEntity;

            // This only hides the overlay; nothing here shows it again.
            if (ent.State == NPCState.Dead || ent.State == NPCState.BeingEaten)
            {
                Visible = false;
            }
        }
    }
}
