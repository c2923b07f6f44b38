using Quasar.GameUtils.Logic.Mode;

namespace RedInvasionLP.Logic.Stage
{
    /// <summary>
    /// Builds a Stage from the parameters stored on the shared singleton instance. StageParameters
    /// must be assigned before LoadStage is called. The level is loaded before the player index is
    /// set.
    /// </summary>
    internal class StageLoader : IStageLoader
    {
        static StageLoader instance = new StageLoader();
        public static StageLoader Instance => instance;

        StageParameters stageParameters;
        public StageParameters StageParameters
        {
            get { return stageParameters; }
            set { stageParameters = value; }
        }

        public IStage LoadStage()
        {
            var stage = new Stage();
            stage.LoadLevel(stageParameters.Level);
            stage.SetPlayer(stageParameters.PlayerIndex);
            return stage;
        }
    }
}
