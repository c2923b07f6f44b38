/*
 * Holds the background section as an eagerly created singleton that adds the shared background
 * scene when its scenes are set up. The static constructor registers an engine dispose handler
 * that disposes and clears the instance; unlike BGScene it is not recreated afterwards, so callers
 * can check HasInstance.
 */
using Quasar;
using Quasar.GameUtils;
using Quasar.GameUtils.Sections;
using RedInvasionLP.Scenes;
using RedInvasionLP.Logic;
using Quasar.Global;

namespace RedInvasionLP.Sections
{
    class BGSection : ExtraSection
    {
        static BGSection instance;

        public static BGSection Instance
        {
            get
            {
                return instance;
            }
        }

        static BGSection()
        {
            instance = new BGSection();

            Quasar.Global.Engine.RegisterDisposeHandler(OnDispose);
        }

        private static void OnDispose()
        {
            instance.Dispose();
            instance = null;
        }

        public static bool HasInstance
        {
            get { return instance != null; }
        }

        public BGSection()
            : base(Priority.Background)
        {
        }

        public override void InitSection()
        {
            base.InitSection();
        }

        protected override void initScenes()
        {
            // Uses the BGScene singleton rather than building its own scene.
            AddScene(BGScene.Instance, true);
        }
    }
}
