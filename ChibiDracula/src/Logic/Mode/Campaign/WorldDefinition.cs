/*
 * Holds one campaign world as read from its XML element: name, id, comic number, default flag, a
 * declared level count and the levels built from its Level children. Instances are made through
 * FromXml, which the world manager calls with the world's position.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Quasar.Global;

namespace ChibiDracula.Logic.Mode.Campaign
{
    class WorldDefinition
    {
        private string id;
        private string name;
        private bool isDefault;
        private List<LevelDefinition> levels = new List<LevelDefinition>();
        private int index;
        private int comicId;
        private int levelCount;

        public List<LevelDefinition> Levels { get { return levels; } }
        public string Id { get { return id; } }
        public string Name { get { return name; } }
        public bool IsDefault { get { return isDefault; } }
        public int Index { get { return index; } }
        public int ComicId { get { return comicId; } }
        public int LevelCount { get { return levelCount; } }

        public WorldDefinition()
        {
        }

        //------------------------------------------------------------------------------------
        public static WorldDefinition FromXml(XElement xe,int index)
        {
            WorldDefinition w = new WorldDefinition();
            // Index is the position supplied by the caller, not an attribute of the element.
            w.index = index;
            w.name = xe.GetAttribute("name");
            w.comicId = xe.ParseIntAttribute("comic");
            w.isDefault = xe.ParseBoolAttribute("default");
            // level_count is taken as written and kept apart from Levels, which holds the parsed
            // Level elements.
            w.levelCount = xe.ParseIntAttribute("level_count");
            w.id = xe.GetAttribute("id");
            foreach (var l in xe.Elements("Level"))
            {
                w.Levels.Add(LevelDefinition.FromXml(l,w));
            }
            return w;
        }
    }
}
