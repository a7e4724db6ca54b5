/*
 * One shared StageLoader builds a new Stage from its StageParameters, the player index and level
 * definition, on each LoadStage call, so those parameters must be set first.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using Quasar;
using ChibiDracula.Logic.Mode.Campaign;
using Quasar.GameUtils.Logic.Mode;

namespace ChibiDracula.Logic.Stage
{
    class StageParameters
    {
        public PlayerIndex PlayerIndex { get; set; }
        public LevelDefinition Level { get; set; }
    }

    class StageLoader : IStageLoader<ChibiDracula.Logic.Stage.Stage>
    {
        private static StageLoader instance = new StageLoader();

        /// <summary>
        /// The explicit static constructor makes the static instance start up when the class is
        /// first used, not at a time the runtime picks.
        /// </summary>
        static StageLoader()
        { }

        StageParameters stageParameters;

        public static StageLoader Instance
        {
            get { return instance; }
        }

        public StageParameters StageParameters { get { return stageParameters; } set { stageParameters = value; } }

        public ChibiDracula.Logic.Stage.Stage LoadStage()
        {
            return new ChibiDracula.Logic.Stage.Stage(stageParameters);
        }
    }
}
