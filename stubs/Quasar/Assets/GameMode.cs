// Stand-in for the maker's engine (Quasar.*): game mode (setup, persistent data, game data, stages, GameManager).
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Quasar.GameUtils.Logic.Mode
{
    public partial interface IStage { void Update(); }
    public partial interface IStageLoader<T> where T : IStage { T LoadStage(); }

    public partial interface IGameData
    {
        event Action<IGameData> OnStageFinished;
        void Update();
    }

    public partial interface IPersistentGameData : IDisposable
    {
        void Update();
        void PrepareNextRound();
        void RoundEnded();
        IGameData CurrentGame { get; }
    }

    public abstract class GameSetup
    {
        public List<PlayerIndex> PlayerIndices { get; } = new List<PlayerIndex>();
        public abstract IPersistentGameData SetupPersistentData();
    }

    public abstract partial class SinglePlayerSetup<T> : GameSetup
    {
        public PlayerIndex PlayerIndex { get; }
        protected SinglePlayerSetup(T mode, PlayerIndex playerIndex) { PlayerIndex = playerIndex; PlayerIndices.Add(playerIndex); }
    }

    public partial class PersistentGameData<T> : IPersistentGameData
    {
        protected IGameData currentGame;
        public T Setup { get; }
        public PersistentGameData(T setup) { Setup = setup; }
        public void PrepareNextRound() { currentGame = DoPrepareNextRound(); }
        protected virtual IGameData DoPrepareNextRound() => null;
        public virtual void RoundEnded() { }
        public virtual void Update() { currentGame?.Update(); }
        public virtual void Dispose() { currentGame = null; }
        IGameData IPersistentGameData.CurrentGame => currentGame;
    }

    public partial class BaseGameData<P, S> : IGameData where S : IStage
    {
        readonly P persistent;
        readonly IStageLoader<S> loader;
        bool started;
        public S Stage { get; protected set; }
        public event Action<IGameData> OnStageFinished;
        public BaseGameData(P persistent, IStageLoader<S> loader) { this.persistent = persistent; this.loader = loader; }
        public void LoadStage() { PrepareNextStage(); Stage = DoLoadStage(); }
        public virtual void PrepareNextStage() { }
        protected virtual S DoLoadStage() => loader.LoadStage();
        public virtual void Update() { if (started) Stage?.Update(); }
        public virtual void StartGame() { started = true; }
        public virtual void FinishStage()
        {
            OnStageFinished?.Invoke(this);
            (persistent as IPersistentGameData)?.RoundEnded();
        }
    }

    public static class GameManager
    {
        public static GameSetup CurrentSetup { get; private set; }
        public static IPersistentGameData PersistentData { get; private set; }
        public static IGameData CurrentGame => PersistentData?.CurrentGame;
        public static void SetSetup(GameSetup setup) { CurrentSetup = setup; }
        public static void StartGame() { PersistentData?.Dispose(); PersistentData = CurrentSetup.SetupPersistentData(); }
        public static void Clear() { PersistentData?.Dispose(); PersistentData = null; CurrentSetup = null; }
        public static T GetPersistentData<T>() where T : class, IPersistentGameData => PersistentData as T;
    }
}
