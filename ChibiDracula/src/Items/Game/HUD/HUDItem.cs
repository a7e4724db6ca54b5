/*
 * Shows the in-game HUD, built from the "GuiLayouts/GameHud" layout, and refreshes its counters
 * and three star icons from the stage on every update. The constructor finds the named meshes once
 * and sets each star's starting tile. DoUpdate rewrites the text buffers, and it switches a star
 * the first time that star's condition changes, bursting the shared particle system at the star's
 * offset. Boolean flags record each star's current state, so each switch and burst happens only
 * once.
 */
using ChibiDracula.Logic.Stage;
using Microsoft.Xna.Framework;
using Quasar.Global;
using Quasar.GUI.Controls.GroupControls;
using Quasar.GUI.Elements;
using Quasar.Meshes;
using Quasar.Meshes.Text;
using Quasar.Textures;
using Quasar.GameUtils.Items;
using Quasar.Particles;
using Quasar.GameUtils.Template;

namespace ChibiDracula.Items.Game.HUD
{
	internal class HUDItem : Element
	{
		private Stage stage;
		private TextBoxMesh victims;
		private TextBoxMesh coins;
		private TextBoxMesh keys;
		private Mesh keyBG;
		private Sized2DRectangleMesh starCoins;
		private Sized2DRectangleMesh starVictims;
		private Sized2DRectangleMesh starStealth;
		/// <summary>
		/// The star flags match the tiles set in the constructor: coins and victims start off,
		/// while stealth starts on and can only be lost.
		/// </summary>
		private bool hasStarCoins = false;
		private bool hasStarVictims = false;
		private bool hasStarStealth = true;

		private LayoutItem gameHudItem;
		private AtlasDefinition atlas;
		private ParticleSystem starParticles;

		public HUDItem(Stage stage)
		{
			this.stage = stage;

			this.atlas = AtlasManager.Atlas["GUI"];

			// The layout is sized to 95% of the GUI width and 90% of its height.
			this.gameHudItem = new LayoutItem("GuiLayouts/GameHud", Engine.GUISize * new Vector2(0.95f, 0.9f));
			this.addChild(this.gameHudItem);

			//Get controls
			this.victims = (this.gameHudItem.FindMesh("VictimsText") as TextBoxMesh);
			this.coins = (this.gameHudItem.FindMesh("CoinsText") as TextBoxMesh);
			this.keyBG = this.gameHudItem.FindMesh("KeysImage");
			this.keys = this.gameHudItem.FindMesh("KeysText") as TextBoxMesh;

			this.starCoins = this.gameHudItem.FindMesh("StarCoins") as Sized2DRectangleMesh;
			this.starCoins.SetTile(this.atlas, "StarOff", false);

			this.starVictims = this.gameHudItem.FindMesh("StarVictims") as Sized2DRectangleMesh;
			this.starVictims.SetTile(this.atlas, "StarOff", false);

			this.starStealth = this.gameHudItem.FindMesh("StarStealth") as Sized2DRectangleMesh;
			this.starStealth.SetTile(this.atlas, "StarOn", false);

			this.starParticles = ParticleSystem.Load("StarHUD");
			this.addChild(this.starParticles);
		}

		protected override void DoUpdate()
		{
			//Victims
			if (this.victims != null)
			{
				// Setting Length to zero reuses the existing buffer each frame. For example, 5
				// total victims with 2 still alive displays "3/5".
				this.victims.StringBuilder.Length = 0;
				this.victims.StringBuilder.AppendNumber(this.stage.TotalVictims - this.stage.AliveVictims);
				this.victims.StringBuilder.Append('/');
				this.victims.StringBuilder.AppendNumber(this.stage.TotalVictims);

				// The victims star lights once no victims are alive, and hasStarVictims stops the
				// burst from repeating on later frames.
				if (!this.hasStarVictims && this.stage.AliveVictims <= 0)
				{
					this.starVictims.SetTile(this.atlas, "StarOn", false);
					this.starParticles.Burst(GameMath.ToVector3(this.starVictims.Offset));
					this.hasStarVictims = true;
				}
			}

			//Coins
			if (this.coins != null)
			{
				this.coins.StringBuilder.Length = 0;
				this.coins.StringBuilder.AppendNumber(this.stage.Player.Coins);
				this.coins.StringBuilder.Append('/');
				this.coins.StringBuilder.AppendNumber(this.stage.TotalCoins);

				// Because the test is >=, a level with TotalCoins of 0 lights this star on the
				// first update.
				if (!this.hasStarCoins && this.stage.Player.Coins >= this.stage.TotalCoins)
				{
					this.starCoins.SetTile(this.atlas, "StarOn", false);
					this.starParticles.Burst(GameMath.ToVector3(this.starCoins.Offset));
					this.hasStarCoins = true;
				}
			}

			//Stealth
			if (this.hasStarStealth && this.stage.PlayerDetected)
			{
				this.starStealth.SetTile(this.atlas, "StarOff", false);
				this.starParticles.Burst(GameMath.ToVector3(this.starStealth.Offset));
				this.hasStarStealth = false;
			}

			//Keys
			this.keyBG.Alpha = this.stage.Player.Keys > 0 ? 1 : 0;
			this.keys.Alpha = this.keyBG.Alpha;

			this.keys.StringBuilder.Length = 0;
			if (this.keys.Alpha > 0)
			{
				this.keys.StringBuilder.AppendNumber(this.stage.Player.Keys);
			}

			base.DoUpdate();
		}
	}
}
