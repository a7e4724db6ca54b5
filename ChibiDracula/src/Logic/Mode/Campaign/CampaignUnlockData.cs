/*
 * Keeps one player's campaign progress and saves it as XML in that player's storage. The progress
 * covers which worlds and levels are unlocked and the best star count per level, mirrored from the
 * world and level definitions. The constructor builds one WorldUnlockData per defined world, each
 * holding a LevelUnlockData per defined level. It then asks the storage manager to run Init, which
 * loads the save file, falls back to the backup, or resets to defaults. LevelCompleted records a
 * result, rechecks level unlocks, rebuilds the medal total and may open the next world. Save
 * copies the old file to the backup, then writes the whole tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Quasar.Global;
using Quasar.GameUtils.Storage;

namespace ChibiDracula.Logic.Mode.Campaign
{
    /**
     * For every player, this data contains its saved status over the game, that is what worlds are unlocked,
     * what levels are unlocked, and how many stars he got in every level. Also the totalMedals, i.e. number of
     * medals over levels.
     * This functions save the changes in a file in the user device to present them when game is started again.
     * The data paused are: for every world, if its unlocked or not, for every level if its unlocked or not and
     * stars received.
     * If the data is saved, it is stored in the user context space, so if another user plays the game, its unlocking
     * data will be loaded and stored separately.
     */
    class CampaignUnlockData
    {
        //------------------------------------------------------------------------------------
        //User internal sess, what players got in the campaign
        public class WorldUnlockData
        {
            /// <summary>
            /// Definition this record mirrors; its IsDefault flag and level list decide the
            /// starting state and are read again by ClearData.
            /// </summary>
            private WorldDefinition worldDefinition;
            /// <summary>
            /// One entry per level of the definition, in the same order, so index i here matches
            /// Levels[i].
            /// </summary>
            private List<LevelUnlockData> levelUnlocks = new List<LevelUnlockData>();
            private bool unlocked;

            //------------------------------------------------------------------------------------
            public int LevelCount { get { return levelUnlocks.Count; } }

            //------------------------------------------------------------------------------------
            public bool Unlocked { get { return unlocked; } }

            //------------------------------------------------------------------------------------
            public bool Completed { get { return levelUnlocks[LevelCount - 1].Completed; } }

            //------------------------------------------------------------------------------------
            public WorldUnlockData(int worldIndex)
            {
                // GetWorld indexes the loaded world list directly, so worldIndex must be within
                // the defined worlds.
                worldDefinition = WorldDefinitionManager.GetWorld(worldIndex);

                // Only worlds marked default start unlocked; any other world waits for
                // UnlockedWorld.
                if (worldDefinition.IsDefault)
                {
                    unlocked = true;
                }

                int c= worldDefinition.Levels.Count;
                for (int i = 0; i < c; i++)
                {
                    levelUnlocks.Add(new LevelUnlockData(worldDefinition.Levels[i]));
                }
            }

            //------------------------------------------------------------------------------------
            public LevelUnlockData GetLevelData(int index)
            {
                // An index outside 0..Count-1 gives null instead of an exception; LevelCompleted
                // and the outer GetLevelData rely on that null to reject bad input.
                if (GameMath.Between(0, levelUnlocks.Count - 1, index))
                {
                    return levelUnlocks[index];
                }
                return null;
            }

            //------------------------------------------------------------------------------------
            public void ClearData()
            {
                // Restores the starting state: unlocked only for a default world, and each level
                // back to zero stars and its initial lock.
                unlocked = worldDefinition.IsDefault;

                foreach (var l in levelUnlocks)
                {
                    l.ClearData();
                }
            }

            //------------------------------------------------------------------------------------
            public bool LevelCompleted(int levelIndex, int stars)
            {
                var lud = GetLevelData(levelIndex);
                if (lud == null) return false;
                // The level returns true only when the new stars beat its record, and only then
                // are unlocks rechecked; with best 2, a new result of 2 returns false and nothing
                // changes.
                var r = lud.LevelCompleted(stars);
                if(r) CheckLevelUnlocks();
                return r;
            }

            //------------------------------------------------------------------------------------
            private void CheckLevelUnlocks()
            {
                // Every unlock threshold is compared against the world's total of best stars, read
                // once before the loop.
                var starsUnlocked = UnlockedStars;

                // Starts true so the first level needs only its star requirement; each later level
                // also needs the one before it completed. Example: best stars 3, 0, 0 and
                // requirements 0, 2, 2 give a total of 3. Level 1 unlocks because level 0 is
                // complete and 3 ≥ 2. Level 2 stays locked because level 1 has no stars.
                bool prevComplete = true;

                foreach (var l in levelUnlocks)
                {
                    l.CheckUnlock(prevComplete, starsUnlocked);
                    prevComplete = l.Completed;
                }
            }

            //------------------------------------------------------------------------------------
            public void UnlockedWorld()
            {
                unlocked = true;
            }

            //------------------------------------------------------------------------------------
            public int GetFirstNotCompletedIndex()
            {
                for (int i = 0; i < levelUnlocks.Count; i++)
                {
                    if (!levelUnlocks[i].Completed)
                    {
                        return i;
                    }
                }
                // When every level is completed the last index is returned, so callers still get a
                // level to point at.
                return levelUnlocks.Count - 1;
            }

            //------------------------------------------------------------------------------------
            public int UnlockedStars
            {
                get
                {
                    int n = 0;
                    foreach (var l in levelUnlocks)
                    {
                        // Sum of each level's best stars; the outer class adds these per-world
                        // sums to get the medal total.
                        n += l.BestStars;
                    }
                    return n;
                }
            }

            //------------------------------------------------------------------------------------
            public void ToXml(XElement xe)
            {
                // Writes the world flag on this element and appends one Level child per level in
                // list order, the order FromXml reads them back in.
                xe.SetBoolAttribute("unlocked", unlocked);
                foreach (var l in levelUnlocks)
                {
                    var xl = new XElement("Level");
                    l.ToXml(xl);
                    xe.Add(xl);
                }
            }

            //------------------------------------------------------------------------------------
            public void FromXml(XElement xe)
            {
                unlocked = xe.ParseBoolAttribute("unlocked");
                int idx = 0;
                // Level elements are matched by position; surplus saved entries are ignored, and
                // levels with no saved entry keep their current values.
                foreach (var l in xe.Elements("Level"))
                {
                    if (idx >= levelUnlocks.Count) break;
                    levelUnlocks[idx].FromXml(l);
                    idx++;
                }
            }
        }

        //------------------------------------------------------------------------------------
        //Level unlocking data for players, what stars they got in level and if the level is unlocked for the campaign
        public class LevelUnlockData
        {
            private LevelDefinition levelDefinition;
            private bool unlocked;
            /// <summary>
            /// Highest star count recorded so far; zero means the level is not completed.
            /// </summary>
            private int bestStars = 0;

            //------------------------------------------------------------------------------------
            public bool Unlocked { get { return unlocked; } }

            //------------------------------------------------------------------------------------
            public LevelUnlockData(LevelDefinition levelDefinition)
            {
                this.levelDefinition = levelDefinition;
                // The first level of each world starts unlocked.
                if (levelDefinition.Index == 0)
                {
                    unlocked = true;
                }
            }

            //------------------------------------------------------------------------------------
            public int BestStars { get { return bestStars; } }

            //------------------------------------------------------------------------------------
            public bool Completed { get { return bestStars > 0; } }

            //------------------------------------------------------------------------------------
            public int RequiredStars { get { return levelDefinition.StarsRequired; } }
            
            //------------------------------------------------------------------------------------
            public bool LevelCompleted(int stars)
            {
                // Keeps only the maximum: a lower or equal score leaves the record alone and
                // returns false.
                if (stars > bestStars)
                {
                    bestStars = stars;
                    return true;
                }
                return false;
            }

            //------------------------------------------------------------------------------------
            public bool CheckUnlock(bool previousLevelCompleted, int totalStars)
            {
                // Unlocking needs the previous level completed and enough world stars; on failure
                // the flag is left as it was, so an earlier unlock is never revoked here.
                if (!previousLevelCompleted) return false;
                if (totalStars < levelDefinition.StarsRequired) return false;
                unlocked = true;
                return true;
            }

            //------------------------------------------------------------------------------------
            public void ClearData()
            {
                bestStars = 0;
                unlocked = levelDefinition.Index == 0;
            }
            
            //------------------------------------------------------------------------------------
            public void ToXml(XElement xe)
            {
                xe.SetIntAttribute("stars", bestStars);
                xe.SetBoolAttribute("unlocked", unlocked);
            }

            //------------------------------------------------------------------------------------
            public void FromXml(XElement xe)
            {
                // Both values are taken as saved and not re-derived from the unlock rules.
                bestStars = xe.ParseIntAttribute("stars");
                unlocked = xe.ParseBoolAttribute("unlocked");
            }
        }
        
        //------------------------------------------------------------------------------------
        private const string SAVE_FILE = "campaign_data.xml";
        /// <summary>
        /// Copy of the previous save file, made at the start of each write and read when the main
        /// file fails to load.
        /// </summary>
        private const string BACKUP_FILE = "campaign_backup.xml";

        public const int STARTING_AI_PLAYERS = 300;

        /// <summary>
        /// One entry per defined world in definition order, so index i matches
        /// WorldDefinitionManager.GetWorld(i).
        /// </summary>
        private List<WorldUnlockData> worldUnlocks = new List<WorldUnlockData>();
        /// <summary>
        /// Sum of best stars over every level of every world, rebuilt after loading, resetting or
        /// an improved result.
        /// </summary>
        private int totalMedals;
        private PlayerIndex playerIndex;
        /// <summary>
        /// Raised while a posted save is waiting and cleared at the end of the save callback.
        /// </summary>
        private bool savePending = false;

        //------------------------------------------------------------------------------------
        public int TotalMedals { get { return totalMedals; } }

        //------------------------------------------------------------------------------------
        public PlayerIndex PlayerIndex { get { return playerIndex; } }

        //------------------------------------------------------------------------------------
        public WorldUnlockData GetWorldData(int worldIndex)
        {
            // Null for any index outside the world list.
            if (GameMath.Between(0, worldUnlocks.Count - 1, worldIndex))
            {
                return worldUnlocks[worldIndex];
            }
            return null;
        }

        //------------------------------------------------------------------------------------
        public int GetFirstNotCompletedIndex()
        {
            for (int i = 0; i < worldUnlocks.Count; i++)
            {
                if (!worldUnlocks[i].Completed)
                {
                    return i;
                }
            }
            // When every world is completed the last world's index is returned.
            return worldUnlocks.Count - 1;
        }
       
        //------------------------------------------------------------------------------------
        public LevelUnlockData GetLevelData(LevelDefinition level)
        {
            // Looks up by the owning world's index and then the level's own index; null if either
            // falls outside the stored data.
            var wld = GetWorldData(level.World.Index);
            if (wld == null) return null;
            return wld.GetLevelData(level.Index);
        }

        //------------------------------------------------------------------------------------
        public bool LevelCompleted(int worldIndex, int levelIndex, int stars)
        {
            var wld = GetWorldData(worldIndex);
            if (wld == null) return false;

            var result =  wld.LevelCompleted(levelIndex, stars);
            if (result)
            {
                // The total is rebuilt from scratch by summing every world, not adjusted by the
                // difference.
                CalculateTotalMedalsCollectibles();
                //Check if we should unlock next world campaign, if last level completed and we have a following world
                if (levelIndex == wld.LevelCount - 1 && worldIndex < worldUnlocks.Count - 1)
                {
                    // Only an improved result on a world's last level opens the next world, and
                    // the final world has no successor. With three worlds, a better result on the
                    // last level of world 0 unlocks world 1.
                    worldUnlocks[worldIndex + 1].UnlockedWorld();
                }
            }

            return result;
        }

        //------------------------------------------------------------------------------------
        private void CalculateTotalMedalsCollectibles()
        {
            int sum = 0;

            foreach (var w in worldUnlocks)
            {
                sum += w.UnlockedStars;
            }

            totalMedals = sum;
        }

        //------------------------------------------------------------------------------------
        public CampaignUnlockData(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;
            // Records are built before any loading so that TryLoad has entries to fill and Init
            // has entries to reset.
            var n = WorldDefinitionManager.Worlds.Count;
            for (int i = 0; i < n; i++)
            {
                worldUnlocks.Add(new WorldUnlockData(i));
            }

            // Init runs as the storage callback with this player's container, which may be null.
            StorageManager.Instance.Exec(playerIndex, Init);
        }

        //------------------------------------------------------------------------------------
        private void Init(IStorageFile container, object parameters)
        {
            // Attempts go in order: main file, then backup, then defaults if both fail.
            if (container != null)
            {
                bool ok = false;
                ok = TryLoad(container, SAVE_FILE);

                if (!ok)
                {
                    ok = TryLoad(container, BACKUP_FILE);
                }

                if (!ok)
                {
                    Init();
                }
            }
            else
            {
                //Hardcoded data
                Init();                
            }

        }

        //------------------------------------------------------------------------------------
        /** Saves the data to the storage device, immediately or queued for later */
        public void Save(bool now)
        {
            // While a posted save is pending every call does nothing, immediate ones included, so
            // requests do not pile up.
            if (savePending == false)
            {
                if (now == true)
                {
                    // The write is run through the storage manager directly, and savePending is
                    // not raised on this path.
                    StorageManager.Instance.Exec(playerIndex, Save, null, StorageManager.IOType.Write);
                }
                else
                {
                    // The flag is raised before posting so repeat calls made before the callback
                    // runs are dropped.
                    savePending = true;
                    StorageManager.Instance.Post(playerIndex, Save, null, StorageManager.IOType.Write);
                }
            }
        }

        //------------------------------------------------------------------------------------
        private void Save(IStorageFile container, object parameters)
        {
            if (container != null)
            {

                try
                {
                    //Backup save file if existing before saving new one
                    if (container.FileExists(SAVE_FILE))
                    {
                        // Copies the existing save into the backup in 1024-byte chunks,
                        // overwriting any older backup.
                        using (System.IO.Stream f = container.OpenFile(SAVE_FILE, System.IO.FileMode.Open))
                        {
                            using (System.IO.Stream st = container.OpenFile(BACKUP_FILE, System.IO.FileMode.Create))
                            {
                                byte[] dat = new byte[1024];
                                int rd;
                                while ((rd = f.Read(dat, 0, 1024)) > 0)
                                {
                                    st.Write(dat, 0, rd);
                                }
                                st.Close();
                            }
                            f.Close();
                        }
                    }
                }
                catch
                {

                }
                
                // A failed backup copy does not stop the new save from being written; errors in
                // either step are swallowed.
                try
                {
                    var doc = new XDocument();

                    var xe = new XElement("Unlock");
                    // The save time is stored as DateTime ticks; loading does not read it.
                    xe.SetLongAttribute("save_date", DateTime.Now.Ticks);

                    var xWorlds = new XElement("Worlds");
                    foreach (var world in worldUnlocks)
                    {
                        var xw = new XElement("World");
                        world.ToXml(xw);
                        xWorlds.Add(xw);
                    }
                    xe.Add(xWorlds);
                    
                    doc.Add(xe);
                    // FileMode.Create replaces the previous save, which is why the backup copy is
                    // taken first.
                    using (var output = container.OpenFile(SAVE_FILE, System.IO.FileMode.Create))
                    {
                        doc.Save(output);
                        output.Close();
                    }
                }
                catch (Exception)
                {
                }
            }
            // Cleared even when the container is null or writing failed, so later Save calls are
            // accepted again.
            savePending = false;
        }

        //------------------------------------------------------------------------------------
        //Update unlock data for user using storage container
        private bool TryLoad(IStorageFile container, string fileName)
        {
            try
            {
                // A missing file counts as a failed load, as does any exception while opening or
                // parsing.
                if (container.FileExists(fileName))
                {
                    using(System.IO.Stream st = container.OpenFile(fileName,System.IO.FileMode.Open))
                    {
                        var doc = XDocument.Load(st);

                        // Without a Worlds element no world changes, yet the load still counts as
                        // successful.
                        var xWorlds = doc.Root.Element("Worlds");
                        if (xWorlds != null)
                        {
                            int idx = 0;
                            foreach (var w in xWorlds.Elements("World"))
                            {
                                // Worlds are matched by position; surplus saved worlds are
                                // ignored.
                                if (idx >= worldUnlocks.Count) break;
                                worldUnlocks[idx].FromXml(w);
                                idx++;
                            }
                        }
                        // The medal total is not stored in the file, so it is recomputed from the
                        // loaded stars.
                        CalculateTotalMedalsCollectibles();
                        return true;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return false;
        }


        //------------------------------------------------------------------------------------
        //Hardcoded data for retry
        private void Init()
        {
            // Resets every world and level to its default unlock state with zero stars, then
            // recomputes the total, which becomes zero.
            foreach (var w in worldUnlocks)
            {
                w.ClearData();
            }
            CalculateTotalMedalsCollectibles();
        }

        //------------------------------------------------------------------------------------
        public static void ResetData(PlayerIndex playerIndex)
        {
            // Deletes that player's stored files through the storage manager; in-memory
            // CampaignUnlockData objects keep their current values.
            StorageManager.Instance.Exec(playerIndex, ResetData, null, StorageManager.IOType.Write);
        }

        //------------------------------------------------------------------------------------
        private static void ResetData(IStorageFile container, object parameters)
        {
            if (container != null)
            {
                try
                {
                    if (container.FileExists(SAVE_FILE))
                    {
                        container.DeleteFile(SAVE_FILE);
                    }
                    if (container.FileExists(BACKUP_FILE))
                    {
                        container.DeleteFile(BACKUP_FILE);
                    }                    
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
