/*
 * Draws a sliding strip of world icons for a WorldSelect and plays its sounds. The item plays a
 * locked sound when the WorldSelect reports a wrong selection, and it holds a bar that plays the
 * move, confirm and cancel sounds. Each frame the bar eases a fractional index toward the
 * WorldSelect's current index. Its five slots each show the world at the rounded index plus the
 * slot's offset from the middle slot, placed 512 units apart by their distance from the fractional
 * index, so the strip glides. Slots that fall outside the world range are hidden.
 */
using System;
using System.Linq;
using System.Text;
using Quasar;
using Microsoft.Xna.Framework;
using Quasar.Meshes.Text;
using Quasar.Global;
using Quasar.Input;
using Quasar.Audios;
using Quasar.GUI.Controls;
using Quasar.Meshes;
using Quasar.Language;
using Microsoft.Xna.Framework.Graphics;
using Quasar.GUI;
using Microsoft.Xna.Framework.Input;
using Quasar.Textures;
using Quasar.GameUtils.Template;
using RedInvasionLP.Logic.Mode.Campaign;

namespace RedInvasionLP.Template.Controls
{
	/// <summary>
	/// Represents a control item that enables the player to select a world with all its information.
	/// </summary>
	class WorldSelectItem : RenderItem
	{
		SimpleAudio wrongAudio;

		WorldSelectBar worldSelectBar;

		/// <summary>
		/// Creates a new instance of WorldSelectItem and adds needed RenderItems, meshes and texts.
		/// </summary>
		/// <param name="worldSelect">The selectable object.</param>
		public WorldSelectItem(WorldSelect worldSelect)
		{
			worldSelectBar = new WorldSelectBar(worldSelect);
			addChild(worldSelectBar);
			// Created once here and restarted for every wrong selection.
			wrongAudio = new SimpleAudio(SoundEffectManager.SoundEffects["Locked"]);
			worldSelect.OnWrongSelection += new System.Action<Logic.Mode.Campaign.WorldDefinition>(worldSelect_OnWrongSelection);
		}

		void worldSelect_OnWrongSelection(Logic.Mode.Campaign.WorldDefinition worldDefinition)
		{
			if (wrongAudio != null)
			{
				wrongAudio.Start();
			}
		}

		public override void Dispose()
		{
			if (wrongAudio != null)
			{
				wrongAudio.Dispose();
			}
			// Nulling the field makes the wrong-selection handler skip playback after disposal,
			// since nothing here removes that handler from the event.
			wrongAudio = null;
			base.Dispose();
		}

		class WorldSelectBar : RenderItem
		{
			const int ITEMS = 5;

			WorldSelect worldSelect;

			public WorldSelect WorldSelect
			{
				get { return worldSelect; }
			}

			public float CurrentIndex
			{
				get { return currentIndex; }
			}

			/// <summary>
			/// lastIndex is the WorldSelect index seen on the previous update and is used to detect
			/// changes. currentIndex is the fractional index the strip is drawn at.
			/// </summary>
			float lastChange;
			int lastIndex;
			float currentIndex;

			WorldBarItem[] icons = new WorldBarItem[ITEMS];

			public WorldSelectBar(WorldSelect worldSelect)
			{
				this.worldSelect = worldSelect;
				lastIndex = worldSelect.CurrentIndex;
				currentIndex = lastIndex;
				for (int c = 0; c < ITEMS; c++)
				{
					icons[c] = new WorldBarItem(this, c);
					addChild(icons[c]);
				}
				Transform.Translation = new Vector3(0f, 0f, 0f);

				worldSelect.OnSelect += new System.Action<Logic.Mode.Campaign.WorldDefinition>(worldSelect_OnSelect);
				worldSelect.OnCancel += new System.Action(worldSelect_OnCancel);
			}

			void worldSelect_OnCancel()
			{
				GameTemplate.LayoutCancelAudio.Start();
			}

			void worldSelect_OnSelect(Logic.Mode.Campaign.WorldDefinition obj)
			{
				GameTemplate.InteractionAudio.Start();
			}

			protected override void DoUpdate()
			{
				// Compares against the value seen on the previous update, so each index change
				// plays the move sound once.
				if (worldSelect.CurrentIndex != lastIndex)
				{
					lastChange = Timer.DefaultTimer.TotalTimeSeconds;

					lastIndex = worldSelect.CurrentIndex;

					GameTemplate.MoveAudio.Start();
				}

				// Eases the displayed index toward the selected one. The step argument scales with
				// the frame interval (2 per second), so the slide speed does not depend on frame
				// rate.
				currentIndex = GameMath.Approximate(currentIndex, worldSelect.CurrentIndex, 
					2f * Timer.DefaultTimer.LastIntervalSeconds);

				base.DoUpdate();
			}

			class WorldBarItem : RenderItem
			{
				TextMesh number;
				Sized2DRectangleMesh icon;
				int index;
				WorldSelectBar worldSelectBar;
				TextMesh stars;
				TextBoxMesh unlockText;
				Sized2DRectangleMesh bgSelected;

				public WorldBarItem(WorldSelectBar worldSelectBar, int index)
				{
					this.index = index;
					this.worldSelectBar = worldSelectBar;

					bgSelected = new Sized2DRectangleMesh(new Vector2(256), 
						TextureManager.Textures["GUI/WorldIconBG"]);
					bgSelected.Offset = new Vector2(0f, -10f);
					addMesh(bgSelected);

					icon = new Sized2DRectangleMesh(new Vector2(192), null);
					icon.Offset = new Vector2(0f, 10f);
					addMesh(icon);

					number = new TextMesh(BitmapFontManager.Fonts["HUD_Big"], new TextDrawProperties(1f,
						HorizontalAlignment.Center), 4, true);
					number.Alpha = 1f;
					number.Offset = new Vector2(0.5f, 20.5f);
					number.Diffuse = Vector3.One;
					addMesh(number);

					unlockText = new TextBoxMesh(BitmapFontManager.Fonts["HUD_Small"],
						new TextBoxDrawProperties(HorizontalAlignment.Center, new Vector2(256f), 1f,
						VerticalAlignment.Center, Vector2.Zero), 64, true);
					unlockText.Offset = new Vector2(0f, 24f);
					addMesh(unlockText);

					stars = new TextMesh(BitmapFontManager.Fonts["HUD_Small"], new TextDrawProperties(
						1f, new Vector2(0f, -83f), HorizontalAlignment.Center), 20, true);
					addMesh(stars);
				}

				protected override void DoUpdate()
				{
					// With five slots, mid is 2, so slot 0 shows the world two before the rounded
					// index and slot 4 the world two after. For a displayed index of 3.4, the
					// slots show worlds 1 to 5.
					int mid = ITEMS / 2;
					int idx = (int)Math.Round(worldSelectBar.CurrentIndex) + index - mid;

					if (GameMath.Between(0, worldSelectBar.WorldSelect.WorldCount - 1, idx))
					{

						Visible = true;
						bool unlocked = worldSelectBar.WorldSelect.IsWorldAvailable(idx);

						string bgTexture = "GUI/WorldIconBG";
						if (!worldSelectBar.WorldSelect.IsWorldAvailable(idx))
						{
							bgTexture = "GUI/WorldIconBGLocked";
						}
						bgSelected.Texture = TextureManager.Textures[bgTexture];
						// Icon textures are looked up by zero-based world index, while the number
						// drawn on the icon is one-based.
						icon.Texture = TextureManager.Textures["GUI/Worlds/" + idx];

						// The offset uses the fractional difference: at a displayed index of 3.4,
						// world 3 sits at -204.8 and world 4 at 307.2, so the icons move smoothly
						// as currentIndex changes.
						Transform.Translation = new Vector3((idx - worldSelectBar.CurrentIndex) * 512f, 0f, 0f);


						number.StringBuilder.Length = 0;
						number.StringBuilder.AppendNumber(idx + 1);

						unlockText.StringBuilder.Length = 0;
						stars.StringBuilder.Length = 0;

						if (!unlocked)
						{
							// A locked world has fewer total medals than it requires, so this
							// difference is positive. For example, requiring 12 with 7 earned
							// shows 5, then the fixed symbol character and the translated text.
							unlockText.StringBuilder.AppendNumber(worldSelectBar.WorldSelect.WorldRequiredMedals(idx) - worldSelectBar.WorldSelect.TotalMedals);
							unlockText.StringBuilder.Append('ϴ');
							unlockText.StringBuilder.Append(" ");
							unlockText.StringBuilder.Append(LanguageExtender.Translate("TO_UNLOCK"));
						}
						else
						{
							stars.StringBuilder.Length = 0;
							// The total is three per level of the world, so a world with 8 levels
							// shows the obtained count over 24.
							stars.StringBuilder.AppendNumber(worldSelectBar.WorldSelect.WorldObtainedMedals(idx));
							stars.StringBuilder.Append(" / ");
							stars.StringBuilder.AppendNumber(worldSelectBar.WorldSelect.WorldTotalMedals(idx));
							stars.StringBuilder.Append(" ");
							stars.StringBuilder.Append('ϴ');
						}
					}
					else
					{
						Visible = false;
					}
					base.DoUpdate();
				}
			}
		}
	}
}
