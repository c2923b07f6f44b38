/*
 * GUI template for the game's menus and dialogs. It supplies fonts that are looked up on first use
 * and then cached, a fixed button size, menu sounds and dialog title colors. The constructor
 * registers group configurations by id, and groups with a matching id pick them up. The factory
 * overrides map the game's own control types, and buttons and selectors in "MainMenuGroup" groups,
 * to custom elements. Anything they do not recognise falls back to the base template.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Quasar;
using Quasar.Audios;
using Quasar.Global;
using Quasar.GameUtils.Template;
using Quasar.GUI.Controls;
using Quasar.GUI.Controls.GroupControls;
using Quasar.GUI;
using Quasar.GUI.Elements;
using Quasar.Language;
using Quasar.Meshes.Text;
using Quasar.Meshes;
using RedInvasionLP.Config;
using RedInvasionLP.Sections;
using RedInvasionLP.Template.Controls;

namespace RedInvasionLP.Template
{
    /// <summary>
    /// Defines the game template used in this game
    /// </summary>
    class ExtendedGameTemplate : GameTemplate
    {
        /// <summary>
        /// Defines the name for this template
        /// </summary>
        public static string Template = "Game";

        /// <summary>
        /// MenuFont and HUDFont both resolve "HUD_Small" but cache it separately. The lookup
        /// happens on first access, so the font manager must have its fonts loaded by then.
        /// </summary>
        private static BitmapFont menuFont = null;
        public static BitmapFont MenuFont
        {
            get
            {
                if (menuFont == null)
                    menuFont = BitmapFontManager.Fonts["HUD_Small"];
                return menuFont;
            }
        }

        private static BitmapFont hudFont = null;
        public static BitmapFont HUDFont
        {
            get
            {
                if (hudFont == null)
                    hudFont = BitmapFontManager.Fonts["HUD_Small"];
                return hudFont;
            }
        }

        private static BitmapFont hudBigFont = null;
        public static BitmapFont HUDBigFont
        {
            get
            {
                if (hudBigFont == null)
                    hudBigFont = BitmapFontManager.Fonts["HUD_Big"];
                return hudBigFont;
            }
        }

        /// <summary>
        /// Every button gets the same 460x64 size, whatever its text.
        /// </summary>
        public override Vector2 GetButtonSize(Button button)
        {
            return new Vector2(460, 64);
        }

        public ExtendedGameTemplate()
        {
            // All four HUD rectangle margins are 32, and both pattern size entries are 160.
            HUDRectangleMargins[0] = HUDRectangleMargins[1] = HUDRectangleMargins[2] = HUDRectangleMargins[3] = 32;

            HUDRectanglePatternSize[0] = HUDRectanglePatternSize[1] = 160;

            // The interaction and selector sound names come from the base template; back and move
            // use fixed sound effect names.
            interactionAudio = new PooledAudio(SoundEffectManager.SoundEffects[interactAudioName], 3);
            selectorAudio = new PooledAudio(SoundEffectManager.SoundEffects[selectorAudioName], 5);
            cancelAudio = new PooledAudio(SoundEffectManager.SoundEffects["MenuBack"], 3);
            moveAudio = new PooledAudio(SoundEffectManager.SoundEffects["MenuMove"], 3);

            DialogTitleColor = GameMath.RGBToVector(86, 233, 210);
            DialogTitleColorDisabled = GameMath.RGBToVector(36, 147, 130);

            standardFont = "Standard";
            titleFont = "HUD_Big";

            GroupConfiguration groupConfig = new GroupConfiguration();
            groupConfig.Loop = true;
            groupConfig.NavigateMode = GroupNavigateMode.HorizontalVertical;

            // The position scales with the GUI size. For a 1280x720 GUI it is (-320, 90): left of
            // center and slightly down.
            groupConfig.Position = new Vector2(-Engine.GUIWidth * 0.25f, Engine.GUIHeight * 0.125f);
            groupConfig.Margin = 0;

            groupConfig.HorizontalMode = GroupHorizontalLayoutMode.CenterFit;

            // Registered under the same id that StageSection's pause group sets, so the pause menu
            // uses this looping, center-fit layout.
            GroupConfigurationManager.Config.AddConfig("MainMenuGroup", groupConfig);

            groupConfig = new GroupConfiguration();

            groupConfig.Loop = true;
            groupConfig.NavigateMode = GroupNavigateMode.HorizontalVertical;
            groupConfig.Margin = 10;

            GroupConfigurationManager.Config.AddConfig("MainGroup", groupConfig);
        }

        public override GroupControlElement CreateGroupControl(GroupControl control, Group group)
        {
            // Only groups with the "MainMenuGroup" id get custom Selector and Button elements.
            // Other control types and groups use the base elements.
            if (group.Id == "MainMenuGroup")
            {
                switch (control.ControlType)
                {
                    case "Selector":
                        return new MenuSelectorItem((Selector)control);
                    case "Button":
                        return new MenuButtonItem((Button)control);
                }
            }

            return base.CreateGroupControl(control, group);
        }

        public override DialogNode CreateDialog(Layout layout, Dialog dialog)
        {
            // Every dialog uses the game's own dialog node, whatever layout shows it.
            return new ExtendedGameDialogNode(dialog);
        }

        public override GroupNode CreateGroup(Group group)
        {
            GroupNode node = base.CreateGroup(group);

            return node;
        }

        /// <summary>
        /// Matches the game-specific controls by their Type constants and builds the matching
        /// element for each.
        /// </summary>
        public override Element CreateControl(Control control)
        {
            switch (control.ControlType)
            {
                case StageBriefing.Type:
                    return new StageBriefingItem((StageBriefing)control);
                case UpgradeWheel.Type:
                    return new UpgradeWheelItem((UpgradeWheel)control);
                case StageResults.Type:
                    return new StageResultsItem((StageResults)control);
                case WorldSelect.Type:
                    return new WorldSelectItem((WorldSelect)control);
                case LevelSelect.Type:
                    return new LevelSelectItem((LevelSelect)control);
            }

            return base.CreateControl(control);
        }

        protected override void CreateElement(Layout layout, LayoutElement element)
        {
            // Every layout element gets the game's title child. The base CreateElement is not
            // called here.
            element.addChild(new ExtendedLayoutTitle(layout));
        }
    }
}
