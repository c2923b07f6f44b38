namespace RedInvasionLP
{
    /// <summary>
    /// Ids have gaps (2–10, 17, 19), so they are not a dense range from zero and can't be used
    /// directly as array indexes.
    /// </summary>
    static class ExtendedGameState
    {
        public const int Main = 0; //main menu
        public const int Intro = 1; //splash screen
        public const int Playing = 11; //game scene
        public const int Loading = 12; //loading scene
        public const int Settings = 13;
        public const int Extras = 14;
        public const int HowToPlay = 15;
        public const int OtherGames = 16; //other games scene
        public const int Credits = 18;
        public const int Graphics = 20;
        public const int GraphicsSettings = 21;
        public const int WorldSelect = 22; //year and world select screen
        public const int Results = 23; //post battle results scene..
    }
}
