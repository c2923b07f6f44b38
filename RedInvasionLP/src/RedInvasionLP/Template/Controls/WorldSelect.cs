using System;
using System.Linq;
using Quasar.GUI.Controls;
using RedInvasionLP.Logic.Mode.Campaign;
using Quasar.GUI;
using Microsoft.Xna.Framework;
using Quasar.Input;

namespace RedInvasionLP.Template.Controls
{
	/// <summary>
	/// Represents a control that enables the selection of a world.
	/// </summary>
	class WorldSelect : InteractiveControl
	{
		/// <summary>
		/// ControlType of WorldSelect.
		/// </summary>
		public const string Type = "WorldSelect";

		private int worldIndex;
		private CampaignUnlockData unlockData;

		/// <summary>
		/// Gets the ControlType of this control.
		/// </summary>
		public override string ControlType
		{
			get { return Type; }
		}

		/// <summary>
		/// Checks whether the control is clicked, always returns false because this control cannot be clicked.
		/// </summary>
		/// <param name="type">The ClickType.</param>
		/// <param name="position">The current position of the mouse.</param>
		public override bool CheckClick(Quasar.GUI.Controls.ClickType type, Vector2 position)
		{
			return false;
		}

		public int WorldObtainedMedals(int index)
		{
			return unlockData.GetWorldData(index).UnlockedMedals;
		}

		public int WorldTotalMedals(int index)
		{
			// Each level counts as three medals, so a world of 8 levels has 24.
			return WorldDefinitionManager.GetWorld(index).Levels.Count * 3;
		}

		public bool IsWorldAvailable(int index)
		{
			// A world opens once the medals earned across the whole campaign reach its
			// RequiredMedals; with 10 earned and 12 required it stays locked.
			return unlockData.TotalMedals >= WorldDefinitionManager.GetWorld(index).RequiredMedals;
		}

		public int WorldRequiredMedals(int index)
		{
			return WorldDefinitionManager.GetWorld(index).RequiredMedals;
		}

		public int TotalMedals
		{
			get
			{
				return unlockData.TotalMedals;
			}
		}

		public WorldDefinition CurrentWorld
		{
			get
			{
				return WorldDefinitionManager.Worlds[worldIndex];
			}
		}


		public int CurrentIndex
		{
			get
			{
				return worldIndex;
			}
			set
			{
				// Neither clamped nor announced through OnChange; keep it within 0 to WorldCount -
				// 1, the range Update holds CurrentWorld to.
				worldIndex = value;
			}
		}

		public int WorldCount
		{
			get
			{
				return WorldDefinitionManager.Worlds.Count;
			}
		}

		public event Action<WorldDefinition> OnChange;
		public event Action<WorldDefinition> OnSelect;
		public event Action OnCancel;
		public event Action<WorldDefinition> OnWrongSelection;

		private bool enabled = true;

		public bool Enabled
		{
			get { return enabled; }
			set { enabled = value; }
		}

		/// <summary>
		/// Creates a new instance of WorldSelect and sets the used fields.
		/// </summary>
		/// <param name="layout">The Layout this item is a part of.</param>
		public WorldSelect(Quasar.GUI.Layout layout, CampaignUnlockData unlockData)
			: base(layout) 
		{
			this.unlockData = unlockData;
		}

		public override void Update()
		{
			// While disabled, every input is ignored, cancel included.
			if (enabled)
			{
				if (InputManager.MenuLeftRepeat())
				{
					// Stops at the ends without wrapping, and OnChange fires only when the index
					// moves.
					if (worldIndex > 0)
					{
						worldIndex--;
						if (OnChange != null)
							OnChange(CurrentWorld);
					}
				}

				if (InputManager.MenuRightRepeat())
				{
					if (worldIndex < WorldCount - 1)
					{
						worldIndex++;
						if (OnChange != null)
							OnChange(CurrentWorld);
					}
				}

				if (InputManager.MenuInteract())
				{
					// A locked world raises OnWrongSelection instead of OnSelect.
					if (IsWorldAvailable(CurrentWorld.Index))
					{
						if (OnSelect != null)
							OnSelect(CurrentWorld);
					} else
					{
						if (OnWrongSelection != null)
							OnWrongSelection(CurrentWorld);
					}
				}

				if (InputManager.MenuCancel())
				{
					if (OnCancel != null)
						OnCancel();
				}
			}
		}
	}
}
