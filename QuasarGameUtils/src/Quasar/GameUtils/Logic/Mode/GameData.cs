using System;

namespace Quasar.GameUtils.Logic.Mode
{
    /// <summary>
    /// The stage being played, updated each frame by the section that shows it.
    /// </summary>
    public class GameData
    {
        private IStage stage;

        /// <summary>
        /// The stage must not be null; Update calls it without a check.
        /// </summary>
        public GameData(IStage stage)
        {
            this.stage = stage;
        }

        public IStage Stage { get { return stage; } }

        /// <summary>
        /// Raised when the stage is left.
        /// </summary>
        public event Action<GameData> OnStageFinished;

        public void Update()
        {
            stage.Update();
        }

        /// <summary>
        /// Only raises the event; what follows is up to its handlers.
        /// </summary>
        public void FinishStage()
        {
            if (OnStageFinished != null)
                OnStageFinished(this);
        }
    }
}
