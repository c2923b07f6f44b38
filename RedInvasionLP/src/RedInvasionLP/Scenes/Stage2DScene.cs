/*
 * Builds the 2D overlay scene drawn over a stage, adding a life-bar item, a spawned-enemies item
 * and a spent-money indicator. Each item gets the stage and the stage camera, and the money
 * indicator also gets this scene's own Camera.
 */
using Quasar.Elements;
using Quasar.Scenes;
using RedInvasionLP.Logic.Stage;
using RedInvasionLP.Template;
using RedInvasionLP.Items.Game;

namespace RedInvasionLP.Scenes
{
    class Stage2DScene : Scene2D
    {
        Stage stage;
        Camera stageCamera;
        public Stage2DScene(Stage stage, Camera stageCamera)
            : base()
        {
            this.stage = stage;
            this.stageCamera = stageCamera;

            LifeBarsItem lifeBars = new LifeBarsItem(this.stage, this.stageCamera);
            this.Add(lifeBars);

            SpawnedEnemiesItem spawnedEnemies = new SpawnedEnemiesItem(this.stage, this.stageCamera);
            this.Add(spawnedEnemies);

            SpentMoneyIndicatorItem spentMoneyIndicator = new SpentMoneyIndicatorItem(this.stage, this.stageCamera, this.Camera);
            this.Add(spentMoneyIndicator);
        }
    }
}
