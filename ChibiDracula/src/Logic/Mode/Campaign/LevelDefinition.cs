/*
 * Describes one campaign level: its world, its zero-based index, the stars needed to unlock it,
 * and the tile map asset path. The path is built from one-based world and level numbers, so world
 * index 0 and level index 2 give "TileMaps/1_3". FromXml reads the id and stars attributes of one
 * level element.
 */
using System.Xml.Linq;
using Quasar.Global;

namespace ChibiDracula.Logic.Mode.Campaign {
	internal class LevelDefinition {
		#region Properties
		WorldDefinition world;
		public WorldDefinition World { get { return world; } }


		int index;
		public int Index { get { return index; } }


		int starsRequired;
		public int StarsRequired { get { return starsRequired; } }


		string file;
		public string File { get { return file; } }
		#endregion

		public LevelDefinition(WorldDefinition world, int index, int starsRequired) {
			this.world = world;
			this.index = index;
			this.starsRequired = starsRequired;

			this.file = string.Format("TileMaps/{0}_{1}", world.Index + 1, index + 1);
		}

		public static LevelDefinition FromXml(XElement xe, WorldDefinition wd) {
			int id = XDocHelper.ParseIntAttribute(xe, "id");
			int stars = XDocHelper.ParseIntAttribute(xe, "stars");
			return new LevelDefinition(wd, id, stars);
		}
	}
}
