/*
 * Loads every campaign world definition once, from the XML text of the "Levels" content asset,
 * when the class is first used, and serves them by index. World indices follow the order of World
 * elements in that document. Each WorldDefinition receives the same index it is stored under.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Quasar.ContentPipeline;
using Quasar.Global;

namespace ChibiDracula.Logic.Mode.Campaign
{
    static class WorldDefinitionManager
    {
        /// <summary>
        /// Filled by the static constructor; this class does not change it afterwards.
        /// </summary>
        private static List<WorldDefinition> worldList;
        
        //------------------------------------------------------------------------------------
        static WorldDefinitionManager()
        {
            worldList = new List<WorldDefinition>();
            LoadLevels();
        }
        
        //------------------------------------------------------------------------------------
        /** Dummy initialization to ensure static constructor is called */
        public static void DummyInit()
        {
        }
        
        //------------------------------------------------------------------------------------
        public static WorldDefinition GetWorld(int index)
        {
            // No bounds check here; an index outside the list throws ArgumentOutOfRangeException.
            return worldList[index];
        }
        
        //------------------------------------------------------------------------------------
        public static List<WorldDefinition> Worlds
        {
            get { return worldList; }
        }
        
        //------------------------------------------------------------------------------------
        private static void LoadLevels()
        {
            var f = Engine.ContentManager.Load<XmlSource>("Levels");
            var xd = XDocument.Parse(f.XmlCode);
            int idx = 0;
            foreach(var w in xd.Root.Elements("World"))
            {
                // idx++ passes the current position and then advances, so the first World element
                // gets index 0.
                var world = WorldDefinition.FromXml(w,idx++);
                if (world != null) worldList.Add(world);
            }
        }
    }
}
