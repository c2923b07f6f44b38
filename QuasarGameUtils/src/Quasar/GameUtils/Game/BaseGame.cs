using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Quasar.Audios;
using Quasar.GameUtils.Audio;
using Quasar.GameUtils.Sections;
using Quasar.GameUtils.Storage;
using Quasar.Global;
using Quasar.Textures;

namespace Quasar.GameUtils.Game
{
    /// <summary>
    /// A game made of sections: it opens with the splash screen, then runs the section it is sent to by id or
    /// by instance, with the extra sections beside it. The main menu is section 0.
    /// </summary>
    public abstract class BaseGame : Quasar.Game
    {
        #region Fields

        /// <summary>
        /// The last game constructed; it is set in the constructor.
        /// </summary>
        private static BaseGame instance;

        private GameSection currentGameSection;
        private GameSection nextGameSection;
        /// <summary>
        /// -1 means no section is asked for by id. Any id of 0 or more makes the next frame switch.
        /// </summary>
        private int nextGameSectionId = -1;
        private List<ExtraSection> extraSections = new List<ExtraSection>();

        #endregion

        /// <summary>
        /// A game whose data is kept in the storage container of the name.
        /// </summary>
        protected BaseGame(string containerName, bool usesStorage)
        {
            instance = this;
            // Set in the constructor, so the container name is known when InitGame calls
            // LoadConfig.
            StorageManager.Instance.GameContainerName = containerName;
        }

        #region Properties

        public static BaseGame Instance { get { return instance; } }

        public GameSection CurrentGameSection { get { return currentGameSection; } }

        /// <summary>
        /// The section to switch to at the next frame.
        /// </summary>
        public GameSection NextGameSection { get { return nextGameSection; } set { nextGameSection = value; } }

        /// <summary>
        /// The id of the section to switch to at the next frame; GetSection makes it.
        /// </summary>
        public int NextGameSectionId { get { return nextGameSectionId; } set { nextGameSectionId = value; } }

        #endregion

        #region Sections

        public void GoToMainScreen()
        {
            // Taken at the next frame through GetSection.
            NextGameSectionId = 0;
        }

        /// <summary>
        /// Ends the game: the program closes.
        /// </summary>
        public void FinishGame()
        {
            Finished = true;
        }

        /// <summary>
        /// Derived games map their ids to new sections. The base knows only the splash screen and
        /// returns null for other ids, which cancels the switch.
        /// </summary>
        public virtual GameSection GetSection(int sectionId)
        {
            return sectionId == SplashScreenSection.SectionId ? new SplashScreenSection() : null;
        }

        /// <summary>
        /// Makes the section the current one, setting it up first when asked.
        /// </summary>
        protected virtual void LoadSection(GameSection section, bool initSection)
        {
            // The section is already current while InitSection runs.
            currentGameSection = section;
            if (initSection)
                section.InitSection();
        }

        public void AddExtraSection(ExtraSection section)
        {
            // Null and already-added sections are ignored, so no extra section is updated or drawn
            // twice in a frame.
            if (section == null || extraSections.Contains(section))
                return;
            if (!section.Initialized)
                section.InitSection();
            extraSections.Add(section);
        }

        public void RemoveExtraSection(ExtraSection section)
        {
            extraSections.Remove(section);
        }

        private void SwitchSection()
        {
            GameSection next = nextGameSection;
            // An instance asked for wins over an id. Both requests are cleared either way, so a
            // failed lookup isn't retried every frame.
            if (next == null && nextGameSectionId >= 0)
                next = GetSection(nextGameSectionId);
            nextGameSection = null;
            nextGameSectionId = -1;
            if (next == null)
                return;

            GameSection previous = currentGameSection;
            // A section that is already set up, kept and sent to again, isn't set up a second
            // time.
            LoadSection(next, !next.Initialized);
            // The previous section is disposed only after the new one is loaded, and never when a
            // section is sent to itself.
            if (previous != null && previous != next)
                previous.Dispose();

            // The song list restarts only when it changes, so the menu music keeps playing from
            // one menu to the next.
            if (IsMenuState(next.Id) && XACTJukebox.Instance.CurrentSonglist != "Menu")
                XACTJukebox.Instance.StartSonglist("Menu");
        }

        /// <summary>
        /// Whether a player may sign out during the section of the id without leaving it.
        /// </summary>
        protected virtual bool IsSignInSafe(PlayerIndex playerIndex, int state)
        {
            return true;
        }

        /// <summary>
        /// Whether the section of the id is a menu (which plays the menu music).
        /// </summary>
        protected virtual bool IsMenuState(int state)
        {
            return true;
        }

        private void OnSignedOut(PlayerIndex playerIndex, ISignedInGamer gamer)
        {
            // A sign-out during a section that isn't sign-in safe sends the game back to the main
            // menu at the next frame.
            if (currentGameSection != null && !IsSignInSafe(playerIndex, currentGameSection.Id))
                GoToMainScreen();
        }

        #endregion

        #region Storage

        /// <summary>
        /// The storage device the player chose, or null.
        /// </summary>
        public static StorageDevice PlayerStorageDevice(PlayerIndex playerIndex)
        {
            return StorageManager.Instance.GetDevice(playerIndex);
        }

        /// <summary>
        /// Asks the player for a storage device; the callback gets it. False when the selector can't be shown.
        /// </summary>
        public bool AskForStorageDevice(PlayerIndex playerIndex, Action<StorageDevice, PlayerIndex> onSelected)
        {
            return StorageManager.Instance.AskForDevice(playerIndex, onSelected);
        }

        #endregion

        #region Loop

        protected abstract void LoadTemplate();

        public virtual void LoadConfig()
        {
        }

        /// <summary>
        /// Loads the assets the game will need before it starts.
        /// </summary>
        protected virtual void PreloadThings()
        {
        }

        /// <summary>
        /// Loads the textures (Content/Textures/…, or any *.png) and sounds (Content/Sounds/…) of a content folder.
        /// </summary>
        public static void preloadAssetDir(string directory, bool recursive, bool textures)
        {
            string folder = Path.Combine(Engine.ContentManager.RootDirectory, directory);
            // A missing folder loads nothing.
            if (!Directory.Exists(folder))
                return;
            foreach (string file in Directory.GetFiles(folder, "*", recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
            {
                // The key is relative to the content root, with no extension and with forward
                // slashes. Example: <root>/Textures/HUD/A.png gives "Textures/HUD/A", and the
                // texture key is "HUD/A".
                string path = Path.ChangeExtension(Path.GetRelativePath(Engine.ContentManager.RootDirectory, file), null).Replace('\\', '/');
                // Reading the manager's indexer loads the asset, and the value is thrown away. The
                // extension test is case-sensitive.
                if (file.EndsWith(".png") && path.StartsWith("Textures/"))
                    _ = TextureManager.Textures[path.Substring("Textures/".Length)];
                else if (file.EndsWith(".wav") && path.StartsWith("Sounds/"))
                    _ = SoundEffectManager.SoundEffects[path.Substring("Sounds/".Length)];
            }
        }

        public override void InitGame()
        {
            // Order: config, template, then assets. The splash screen is only asked for here and
            // loads on the first MainLoop.
            LoadConfig();
            LoadTemplate();
            PreloadThings();
            // There may be no platform layer; sign-outs are then not watched.
            if (PlatformInterface.Instance != null)
                PlatformInterface.Instance.SignedOut += OnSignedOut;
            NextGameSectionId = SplashScreenSection.SectionId;
        }

        public override void MainLoop()
        {
            if (PlatformInterface.Instance != null)
                PlatformInterface.Instance.Update();
            // Switching happens at the start of a frame, before any update, so a request made
            // during a frame takes effect at the next one.
            if (nextGameSection != null || nextGameSectionId >= 0)
                SwitchSection();
            GameSection current = currentGameSection;
            if (current != null)
            {
                current.MainLoop();
                current.UpdateScenes();
            }
            // A copy is walked, so sections may add or remove extra sections while they update.
            foreach (ExtraSection section in extraSections.ToArray())
            {
                section.MainLoop();
                section.UpdateScenes();
            }
        }

        public override void Render()
        {
            // Background extra sections draw under the current section, all others over it.
            foreach (ExtraSection section in extraSections)
                if (section.SectionPriority == ExtraSection.Priority.Background)
                    section.Render();
            if (currentGameSection != null)
                currentGameSection.Render();
            foreach (ExtraSection section in extraSections)
                if (section.SectionPriority != ExtraSection.Priority.Background)
                    section.Render();
        }

        public override void Dispose()
        {
            if (currentGameSection != null)
                currentGameSection.Dispose();
            currentGameSection = null;
        }

        #endregion
    }
}
