/*
 * Lets the menu inputs pick one level of a world from a grid GridSize.X columns wide. Update moves
 * a wrapping cursor, recomputes BaseIndex so the cursor's row stays inside the GridSize.Y visible
 * rows, and raises OnChange. Interact raises OnSelect or OnWrongSelection depending on
 * IsLevelAvailable, which looks at trial state and medal totals. Pointer clicks are never
 * consumed, and no input is read while Enabled is false.
 */
using System;
using System.Linq;
using Quasar.GUI.Controls;
using Quasar.GUI;
using Quasar.Global;
using Quasar.Input;
using Microsoft.Xna.Framework;
using RedInvasionLP.Logic;
using Quasar.GameUtils.Game;
using RedInvasionLP.Logic.Mode.Campaign;

namespace RedInvasionLP.Template.Controls
{
    class LevelSelect : InteractiveControl
    {
        public const string Type = "LevelSelect";

        // ---------------------------------
        // Attributes

        WorldDefinition worldDefinition;
        CampaignUnlockData unlockData;
        /// <summary>
        /// Five columns by two visible rows; the grid renderer builds one icon per visible cell.
        /// </summary>
        public static readonly Int2 GridSize = new Int2(5,2);

        int levelIndex;
        /// <summary>
        /// Index of the first level in the top visible row, always a multiple of GridSize.X.
        /// </summary>
        int baseIndex;

        // ---------------------------------
        // Properties

        public override string ControlType { get { return Type; } }

        // ---------------------------------
        // Methods

        public override bool CheckClick(ClickType type, Vector2 position)
        {
            return (false);
        }

        public int BaseIndex
        {
            get
            {
                return (baseIndex);
            }
        }

        public bool IsLevelAvailable(int index)
        {
            // In trial mode only levels 0, 1, 3 and 7 of the world with index 0 are open, whatever
            // the medal count; every level of every other world is closed.
            if (PlatformInterface.Instance.IsTrial)
            {
                if (worldDefinition.Index == 0)
                {
                    switch(index)
                    {
                        case 0:
                        case 1:
                        case 3:
                        case 7:
                            return (true);
                    }
                }
                return (false);
            }
            else
            {
                // Outside trial a level opens once the total medal count reaches its requirement,
                // e.g. 4 medals open a level needing 4 but not one needing 5.
                return (unlockData.TotalMedals >= worldDefinition.Levels[index].RequiredMedals);
            }
        }

        public int LevelMedals(int index)
        {
            return (unlockData.GetWorldData(worldDefinition.Index).GetLevelData(index).MedalsUnlocked);
        }

        public int LevelRequiredMedals(int index)
        {
            return (worldDefinition.Levels[index].RequiredMedals);
        }

        public int TotalMedals
        {
            get
            {
                return (unlockData.TotalMedals);
            }
        }

        public LevelDefinition CurrentLevel
        {
            get
            {
                return (worldDefinition.Levels[levelIndex]);
            }
        }

        public int CurrentIndex
        {
            get
            {
                return (levelIndex);
            }
            set
            {
                levelIndex = value;
            }
        }

        public int LevelCount
        {
            get
            {
                return (worldDefinition.Levels.Count);
            }
        }

        // ------------------------
        // Constructor

        public LevelSelect(Layout layout, WorldDefinition worldDefinition, CampaignUnlockData unlockData)
            : base(layout)
        {
            this.unlockData = unlockData;
            this.worldDefinition = worldDefinition;
        }

        public event Action<LevelDefinition> OnChange;
        public event Action<LevelDefinition> OnSelect;
        public event Action OnCancel;
        public event Action<LevelDefinition> OnWrongSelection;

        // ----------------------------------------------
        // Additional interface

        bool enabled = true;
        public bool Enabled { get { return (enabled); } set { enabled = value; } }

        // ---------------------
        // Update methods

        public override void Update()
        {
            if (enabled)
            {
                int lastIndex = levelIndex;

                if (InputManager.MenuLeftRepeat())
                {
                    // Adding LevelCount before the modulo keeps the result non-negative: with 12
                    // levels, left from 0 gives (0 - 1 + 12) % 12 = 11.
                    levelIndex = (levelIndex - 1 + LevelCount) % LevelCount;
                }

                if (InputManager.MenuRightRepeat())
                {
                    levelIndex = (levelIndex + 1) % LevelCount;
                }

                if (InputManager.MenuUpRepeat())
                {
                    // Up and down step a whole row and wrap over the flat index, so with 12
                    // levels, up from 2 gives (2 - 5 + 12) % 12 = 9, not a cell in the same
                    // column.
                    levelIndex = (levelIndex - GridSize.X + LevelCount) % LevelCount;
                }

                if (InputManager.MenuDownRepeat())
                {
                    levelIndex = (levelIndex + GridSize.X) % LevelCount;
                }

                // All four directions are read in the same frame, so combined presses add up
                // before this single change check.
                if (lastIndex != levelIndex)
                {
                    int gridY = levelIndex / GridSize.X;
                    // Row count rounded up, e.g. 12 levels give (12 + 4) / 5 = 3 rows.
                    int gridCount = (LevelCount + (GridSize.X - 1)) / GridSize.X;

                    // The window tries to centre the cursor's row and is clamped between 0 and
                    // gridCount - GridSize.Y. For 12 levels and index 11, gridY is 2 and 2 - 1 = 1
                    // stays in range, so baseIndex is 5 and rows 1 and 2 show.
                    int baseGridY = GameMath.Clamp(0, gridCount - GridSize.Y, gridY - GridSize.Y / 2);
                    baseIndex = baseGridY * GridSize.X;

                    if (OnChange != null)
                    {
                        OnChange(CurrentLevel);
                    }
                }

                if (InputManager.MenuInteract())
                {
                    // Availability is checked by the level definition's own Index rather than by
                    // the cursor position.
                    if (IsLevelAvailable(CurrentLevel.Index))
                    {
                        if (OnSelect != null)
                        {
                            OnSelect(CurrentLevel);
                        }
                    }
                    else
                    {
                        if (OnWrongSelection != null)
                        {
                            OnWrongSelection(CurrentLevel);
                        }
                    }
                }

                if (InputManager.MenuCancel())
                {
                    if (OnCancel != null)
                    {
                        OnCancel();
                    }
                }
            }
        }
    }
}
