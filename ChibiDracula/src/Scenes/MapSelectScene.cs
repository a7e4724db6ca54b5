/*
 * Shows a world map of levels joined by path dots, and moves a bat marker between unlocked levels
 * by directional input, by picking, or by confirming the current one. A subclass fills the points
 * and levels lists in LoadPointData, for example through LoadLevelPointData, and calls Init. Init
 * builds the map, dots, level items, pick areas and marker. Update then steps the current index
 * one level at a time with a cooldown, eases the marker toward it, and reports choices to the
 * subclass through ItemPicked.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Quasar;
using Quasar.Textures;
using Quasar.Meshes;
using Quasar.Render;
using Quasar.Animation;
using Quasar.Global;
using Quasar.Picking;
using Quasar.Input;
using Quasar.GameUtils.Audio;
using Quasar.Shaders;
using System.Xml.Linq;

namespace ChibiDracula.Scenes
{
    /// <summary>
    /// Map select scene.
    /// </summary>
    abstract class MapSelectScene : Quasar.Scenes.Scene2D
    {
        private static readonly Vector2 WorldMapSize = new Vector2(1280, 960);

        /// <summary>
        /// Path point data.
        /// </summary>
        protected struct PathPointData
        {
            /// <summary>
            /// Gets or sets the position.
            /// </summary>
            /// <value>The position.</value>
            public Vector2 Position
            {
                get;
                set;
            }

            /// <summary>
            /// Gets or sets a value indicating whether this 
            /// instance is level.
            /// </summary>
            /// <value><c>true</c> if this instance is level; 
            /// otherwise, <c>false</c>.</value>
            public bool IsLevel
            {
                get;
                set;
            }

            /// <summary>
            /// Gets or sets the index.
            /// </summary>
            /// <value>The index.</value>
            public int Index
            {
                get;
                set;
            }

            /// <summary>
            /// Gets or sets the index of the level.
            /// </summary>
            /// <value>The index of the level.</value>
            public int LevelIndex
            {
                // For a level, its own position among the levels; for a dot, the number of levels
                // before it in the path.
                get;
                set;
            }

            /// <summary>
            /// Gets or sets the next direction.
            /// </summary>
            /// <value>The next direction.</value>
            public GameMath.Direction NextDirection
            {
                get;
                set;
            }

            /// <summary>
            /// Gets or sets the alternate next direction.
            /// </summary>
            /// <value>The alternate next direction.</value>
            public GameMath.Direction? NextDirection2
            {
                // Null unless the element has a next2 attribute; it gives a second input that also
                // moves forward.
                get;
                set;
            }

            /// <summary>
            /// Gets or sets the previous direction.
            /// </summary>
            /// <value>The previous direction.</value>
            public GameMath.Direction PrevDirection
            {
                get;
                set;
            }

            /// <summary>
            /// Gets or sets the alternate previous direction.
            /// </summary>
            /// <value>The alternate previous direction.</value>
            public GameMath.Direction? PrevDirection2
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Inits the map select scene at the first level.
        /// </summary>
        public MapSelectScene() : this(0)
        {
        }

        /// <summary>
        /// Inits the map select scene.
        /// </summary>
        /// <param name="index">Index.</param>
        public MapSelectScene(int index)
        {
            // Must index into levels once they are loaded, because CreateScene places the marker
            // at levels[currentItemIndex].
            currentItemIndex = index;
        }

        /// <summary>
        /// Creates all the initial data.
        /// </summary>
        protected void Init()
        {
            // CreateScene needs the loaded lists and sceneTexture, and UpdateMarker needs the
            // marker that CreateScene makes. The constructors don't call this method, so a
            // subclass must call it before the first Update.
            LoadPointData();
            CreateScene();
            UpdateMarker();
        }

        protected abstract void LoadPointData();

        /// <summary>
        /// One pick area per unlocked level, tested on each Update.
        /// </summary>
        private List<Quasar.Picking.PickBehavior> pickingItems =
            new List<PickBehavior>();
        protected List<PathPointData>               points =
            new List<PathPointData>();
        protected List<PathPointData>               levels =
            new List<PathPointData>();

        protected const float DOT_SCALE = 0.5f;

        protected string sceneTexture;

        protected abstract int BestLevelIndex
        {
            get;
        }

        private RectangleListMesh dotsMesh;
        private int bestLevelIndex;
        protected abstract void ItemPicked(int index);
        /// <summary>
        /// Minimum gap, in TotalTime units, between two marker moves from directional input.
        /// </summary>
        private long markerUpdateTime = 250;
        private RenderItem selectedItemMarker;
        private SoundManager sMan;
        protected abstract float MarkerHeight
        {
            get;
        }

        private bool active = true;

        /// <summary>
        /// Starts at 0, so the first move is allowed once TotalTime passes 250.
        /// </summary>
        private long currentMarkerUpdateTime;

        private int currentItemIndex;

        /// <summary>
        /// Pick handlers call this, so the selection moves to the picked level before the subclass
        /// is told.
        /// </summary>
        private void _ItemPicked(int index)
        {
            currentItemIndex = index;
            this.ItemPicked(index);
        }

        protected virtual void CreateScene()
        {
            AtlasDefinition guiAtlas;
            int i;
            Quasar.Meshes.RectangleListMesh.RectangleData data;
            PathLevelItem item;

            Sized2DRectangleMesh worldMesh =
                new Sized2DRectangleMesh(
                    WorldMapSize,
                    TextureManager.Textures[sceneTexture]);

            this.Add(new RenderItem(worldMesh));

            guiAtlas = AtlasManager.Atlas["GUI"];
            dotsMesh = new RectangleListMesh(256, guiAtlas);
            // Read once here, so the unlock cap used by Update and by the visible dots and levels
            // stays fixed for this scene.
            bestLevelIndex = BestLevelIndex;

            for (i = 0; i < points.Count; i++)
            {
                // A dot with LevelIndex L lies between levels L-1 and L. With bestLevelIndex 2,
                // dots up to level 2 show, and those after it (LevelIndex 3) don't.
                if (!points[i].IsLevel && points[i].LevelIndex <= bestLevelIndex)
                {
                    data = new RectangleListMesh.RectangleData();

                    data.SetTile(guiAtlas, "WorldDot");
                    data.Size = data.Size * DOT_SCALE;
                    data.Diffuse = Vector4.One;
                    data.Rotation = 0;
                    data.Position = points[i].Position.ToVector3();
                    dotsMesh.AddRectangle(ref data);
                }
            }

            // Sends all the collected rectangles to the mesh in one call.
            dotsMesh.UpdateData();
            this.Add(new RenderItem(dotsMesh));

            for (i = 0; i < levels.Count; i++)
            {
                if (i <= bestLevelIndex)
                {
                    item = CreatePathLevelItem(i);
                    item.Transform.Translation = levels[i].Position.ToVector3();
                    this.Add(item);

                    Layout2D layout = item.Layout;
                    // The area is the level's map position plus the item's layout offset, sized by
                    // the layout.
                    RectanglePickBehavior pick = new RectanglePickBehavior(
                        layout.size,
                        levels[i].Position + layout.position);

                    // A copy made on each pass, so each handler reports its own level rather than
                    // the loop's final i.
                    int level = i;
                    pick.OnPick += (pos) => _ItemPicked(level);
                    pickingItems.Add(pick);
                }
            }

            sMan = new SoundManager();
            sMan.AddPooledSound("MenuMarker", 3);
            selectedItemMarker = new SpriteAnimationItem(
                Quasar.Animation.SpriteAnimationManager.Sets["Bat"],
                TextureManager.Textures["Particles/Bat"],
                new Vector2(60));
            selectedItemMarker.Mesh.Shader = ShaderManager.Shaders["SpriteAnims/SimpleSpriteAnim"];
            selectedItemMarker.Transform.Translation =
                levels[currentItemIndex].Position.ToVector3() +
                new Vector3(0, this.MarkerHeight, 0);
            this.Add(selectedItemMarker);
        }

        protected abstract PathLevelItem CreatePathLevelItem(int index);

        private void UpdateMarker()
        {
            // Covers a fraction of the remaining gap each frame: at 1/60 s the amount is about
            // 0.083, roughly 8% per frame.
            selectedItemMarker.Transform.Translation = Vector3.Lerp(
                selectedItemMarker.Transform.Translation,
                levels[currentItemIndex].Position.ToVector3() +
                new Vector3(0, this.MarkerHeight, 0),
                Timer.DefaultTimer.LastIntervalSeconds * 5);
        }

        protected abstract class PathLevelItem : RenderItem
        {
            public abstract Layout2D Layout
            {
                get;
            }
        }

        /// <summary>
        /// When false, Update skips input, marker easing and picking, and only runs the base
        /// update.
        /// </summary>
        public bool Active
        {
            get { return active; }
            set { active = value; }
        }

        public int CurrentItemIndex { get { return currentItemIndex; } }

        /// <summary>
        /// Walks the child elements in order. Each one becomes a path point, and elements named
        /// Level also become levels.
        /// </summary>
        protected void LoadLevelPointData(XElement pathData)
        {
            int i = 0;
            int level = 0;

            foreach (XElement e in pathData.Elements())
            {
                PathPointData data = new PathPointData();
                data.Position = XDocHelper.ParseVector2Attribute(e, "position");
                data.IsLevel = e.Name.LocalName == "Level";
                data.Index = i++;
                // Counts the Level elements seen before this one, so level k gets k and a dot
                // after it gets k+1.
                data.LevelIndex = level;

                if (data.IsLevel)
                {
                    level++;
                    // Missing next or prev attributes default to Right and Left.
                    data.NextDirection = XDocHelper.ParseDirectionAttribute(e, "next") ?? GameMath.Direction.Right;
                    data.PrevDirection = XDocHelper.ParseDirectionAttribute(e, "prev") ?? GameMath.Direction.Left;

                    // Second directions are set only when the attribute exists; a value that
                    // doesn't parse falls back to the primary direction.
                    if (XDocHelper.HasAttribute(e, "next2"))
                    {
                        data.NextDirection2 = XDocHelper.ParseDirectionAttribute(e, "next2") ?? 
                                              data.NextDirection;
                    }

                    if (XDocHelper.HasAttribute(e, "prev2"))
                    {
                        data.PrevDirection2 = XDocHelper.ParseDirectionAttribute(e, "prev2") ??
                                              data.PrevDirection;
                    }

                    levels.Add(data);
                }

                points.Add(data);
            }
        }

        public override void Update()
        {
            if (active)
            {
                // Only the directional moves wait for the cooldown; easing, picking and confirm
                // below run on every frame.
                if (Timer.DefaultTimer.TotalTime >
                    currentMarkerUpdateTime + markerUpdateTime)
                {
                    GameMath.Direction dir;
                    GameMath.Direction? dir2;
                    bool allowed;

                    // No backward step from index 0. Either prev direction steps back one level.
                    if (currentItemIndex > 0)
                    {
                        dir = levels[currentItemIndex].PrevDirection;
                        dir2 = levels[currentItemIndex].PrevDirection2;
                        allowed = CheckInput(dir);

                        if (!allowed && dir2 != null)
                            allowed = CheckInput(dir2.Value);

                        if (allowed)
                        {
                            currentItemIndex--;
                            sMan.Play("MenuMarker");
                            currentMarkerUpdateTime = Timer.DefaultTimer.TotalTime;
                        }
                    }

                    // Forward moves are capped at bestLevelIndex. This check still runs after a
                    // backward move in the same frame, using the new index.
                    if (currentItemIndex < bestLevelIndex)
                    {
                        dir = levels[currentItemIndex].NextDirection;
                        dir2 = levels[currentItemIndex].NextDirection2;
                        allowed = CheckInput(dir);

                        if (!allowed && dir2 != null)
                            allowed = CheckInput(dir2.Value);

                        if (allowed)
                        {
                            currentItemIndex++;
                            sMan.Play("MenuMarker");
                            currentMarkerUpdateTime = Timer.DefaultTimer.TotalTime;
                        }
                    }
                }

                UpdateMarker();
                Picking.UpdatePicking(Camera, pickingItems);

                if (InputManager.MenuInteract())
                {
                    // Confirm reports the current index to the subclass directly.
                    ItemPicked(currentItemIndex);
                }
            }

            base.Update();
        }

        /// <summary>
        /// Maps a direction to its repeat-aware menu input; any other value returns false.
        /// </summary>
        private bool CheckInput(GameMath.Direction direction)
        {
            switch (direction)
            {
                case GameMath.Direction.Right:
                    return InputManager.MenuRightRepeat();
                case GameMath.Direction.Up:
                    return InputManager.MenuUpRepeat();
                case GameMath.Direction.Down:
                    return InputManager.MenuDownRepeat();
                case GameMath.Direction.Left:
                    return InputManager.MenuLeftRepeat();
            }

            return false;
        }
    }
}
