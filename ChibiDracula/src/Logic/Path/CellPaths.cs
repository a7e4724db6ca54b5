/*
 * Describes grid cells by a CellType and decides which cells a search query may cross.
 * SearchParameters wraps a CellType as the context for a search, with one shared instance per
 * type. CellPath answers IsWalkable by comparing its own type with the query's type.
 */
using System;
using ChibiDracula.Logic.Stage;
using Quasar.Global;

namespace ChibiDracula.Logic.Path
{
    class SearchParameters
    {
        private static SearchParameters blocked = new SearchParameters(CellType.Blocked);
        private static SearchParameters viewable = new SearchParameters(CellType.Viewable);
        private static SearchParameters walkable = new SearchParameters(CellType.Walkable);

        private CellType type;

        public static SearchParameters Blocked
        {
            get { return blocked; }
        }
        public static SearchParameters Viewable
        {
            get { return viewable; }
        }
        public static SearchParameters Walkable
        {
            get { return walkable; }
        }

        /// <summary>
        /// Blocked and Viewable map to their shared instances; every other type maps to the shared
        /// Walkable instance.
        /// </summary>
        public static SearchParameters FromType(CellType type)
        {
            switch (type)
            {
                case CellType.Blocked:
                    return Blocked;
                case CellType.Viewable:
                    return Viewable;
                default:
                    return Walkable;
            }
        }

        public CellType Type
        {
            get { return type; }
        }

        public SearchParameters(CellType type)
        {
            this.type = type;
        }
    }

    class CellPath : IPathNode<SearchParameters>
    {
        public CellType Type;

        /// <summary>
        /// A cell built without a type is Blocked.
        /// </summary>
        public CellPath()
            :this(CellType.Blocked)
        {
        }

        public CellPath(CellType type)
        {
            Type = type;
        }
        

        public bool IsWalkable(SearchParameters inContext)
        {
            // A cell passes when its type's integer value is at least the query's value, so a
            // query for a lower type also accepts every higher type.
            int queryLevel = (int)inContext.Type;
            int type = (int)Type;
            return type >= queryLevel;
        }
    }
}
