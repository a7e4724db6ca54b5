/*
 * Builds the drawable for a Tiled level. Each visible tile-map layer becomes a TileMapMesh with
 * its tile set's texture and its opacity. Meshes are grouped into one child RenderItem per
 * render-layer name, taken from the layer's "Layer" property or "Middle" when that property is
 * absent.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Quasar;
using Quasar.Meshes;
using Quasar.Textures;
using Quasar.Xml.Tiled;

namespace ChibiDracula.Items.Game;

internal class LevelItem : RenderItem
{
    		public LevelItem(TiledLevel level)
		{
			propagateLayers = false;
			Dictionary<string, RenderItem> layers = new Dictionary<string, RenderItem>();
			foreach (Layer layer in level.Layers)
			{
				if (!layer.Visible)
				{
					continue;
				}
				// Shape and other non-tile layers produce no mesh.
				if (!(layer is TileMapLayer tileLayer))
				{
					continue;
				}
				TileSet tileSet = level.TileSets[tileLayer.TileSetIndex];
				Texture2D tileSetTexture = TextureManager.Textures["TileSets/" + tileSet.Name];
				TileMapMesh tileMap = new TileMapMesh(level.TileCount, level.TileSize.ToVector2(), tileSet.TileSize, tileSet.Margin, tileSet.Spacing, tileSetTexture, tileLayer.TileData)
				{
					Alpha = layer.Opacity
				};
				string layerName = null;
				if (tileLayer.Properties.ContainsKey("Layer"))
				{
					layerName = tileLayer.Properties["Layer"];
				}
				else
				{
					layerName = "Middle";
				}
				// Layers with the same name share one group. The first time a name appears, its
				// group is created and the name is also set on this item if it lacks it.
				if (!layers.TryGetValue(layerName, out RenderItem group))
				{
					group = new RenderItem();
					group.setLayer(layerName);
					addChild(group);
					layers.Add(layerName, group);
					if (!hasLayer(layerName))
					{
						setLayer(layerName);
					}
				}
				group.addMesh(tileMap);
			}
		}
}
