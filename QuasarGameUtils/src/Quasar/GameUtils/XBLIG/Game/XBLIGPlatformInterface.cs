/*
 * Provides the PlatformInterface for Xbox Live Indie Games using XNA GamerServices: sign-in and
 * gamer card dialogs, trial mode, marketplace purchase and messages to friends. Init creates the
 * singleton and adds GamerServicesComponent to the game. The constructor subscribes to the sign-in
 * and sign-out events and replays sign-in for gamers already present. This keeps the inherited
 * gamers array and signedGamers list current and forwards each change to SignedIn and SignedOut
 * listeners. Guide calls are skipped while the Guide is visible, and any exceptions they raise are
 * swallowed.
 */
using System;
using System.Collections.Generic;

using Quasar.GameUtils.Game;
using Quasar.GUI;
using Quasar.Language;
using Quasar.Global;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Quasar.Input;

namespace Quasar.GameUtils.XBLIG.Game
{
    public class XBLIGPlatformInterface : PlatformInterface
    {
        public static new XBLIGPlatformInterface Instance
        {
            // The cast fails if the base singleton was created as a different platform type.
            get { return (XBLIGPlatformInterface)PlatformInterface.Instance; }
        }

        /// <summary>
        /// Initializes the XBLIG platform interface and adds the gamer services component to the game.
        /// </summary>
        public static void Init(XNAGame game)
        {
            // Later calls do nothing, so the component is added only once.
            if (instance == null)
            {
                instance = new XBLIGPlatformInterface();
                game.Components.Add(new GamerServicesComponent(game));
            }
        }

        public override void ShowSignIn(int paneCount, bool onlineOnly)
        {
            // The Guide is already open, so no second dialog is attempted.
            if (!Guide.IsVisible)
            {
                try
                {
                    Guide.ShowSignIn(paneCount, onlineOnly);
                }
                catch (Exception) { }
            }
        }

        public override void ShowGamerCard(PlayerIndex who, IGamer gamer)
        {
            // Gamers that are not XBLIGGamer are ignored, since the Guide needs an XNA Gamer.
            if (!Guide.IsVisible && gamer is XBLIGGamer)
            {
                try
                {
                    Guide.ShowGamerCard(who, ((XBLIGGamer)gamer).Gamer);
                }
                catch (Exception) { }
            }
        }

        public override void Update()
        {
            // Game input is disabled while the Guide overlay is shown and re-enabled once it
            // closes.
            InputManager.Enabled = !Guide.IsVisible;
        }

        public override bool IsTrial
        {
            get { return Guide.IsTrialMode; }
        }

        public override bool IsGuideVisible
        {
            get { return XBLIGUtils.IsGuideVisible; }
        }

        public override bool SupportsInGameUnlock { get { return true; } }
        public override bool SupportsUnlock { get { return true; } }
        public override bool SupportsFriends { get { return true; } }
        public override bool HasMessaging { get { return true; } }

        private XBLIGPlatformInterface()
        {
            SignedInGamer.SignedIn += SignedInGamer_SignedIn;
            SignedInGamer.SignedOut += SignedInGamer_SignedOut;

            // Gamers signed in before the subscription raise no event, so their sign-in is
            // replayed by hand.
            foreach (SignedInGamer g in Gamer.SignedInGamers)
            {
                SignedInGamer_SignedIn(null, new SignedInEventArgs(g));
            }
        }

        private XBLIGSignedInGamer CheckGamer(SignedInGamer gamer)
        {
            // Reuses the wrapper already in the slot when it holds this exact gamer, so sign-out
            // removes the same instance that sign-in added.
            XBLIGSignedInGamer g = GetGamer(gamer.PlayerIndex) as XBLIGSignedInGamer;
            if (g != null && g.SignedInGamer == gamer)
                return g;

            return new XBLIGSignedInGamer(gamer);
        }

        private void SignedInGamer_SignedIn(object sender, SignedInEventArgs e)
        {
            XBLIGSignedInGamer g = CheckGamer(e.Gamer);
            gamers[(int)g.PlayerIndex] = g;
            signedGamers.Add(g);
            if (SignedIn != null) SignedIn(e.Gamer.PlayerIndex, g);
        }

        private void SignedInGamer_SignedOut(object sender, SignedOutEventArgs e)
        {
            XBLIGSignedInGamer g = CheckGamer(e.Gamer);
            signedGamers.Remove(g);
            gamers[(int)g.PlayerIndex] = null;
            if (SignedOut != null) SignedOut(e.Gamer.PlayerIndex, g);
        }

        public override void TryBuy(PlayerIndex who, Layout layout)
        {
            // The error message appears only when the purchase could not start and the Guide is
            // not covering the screen.
            if (!TryBuy(who) && !Guide.IsVisible)
            {
                layout.ShowMessage(LanguageManager.Texts["DOH"], LanguageManager.Texts["ERROR_PURCHASE"]);
            }
        }

        public override bool TryBuy(PlayerIndex who)
        {
            bool b = false;
            SignedInGamer gamer = Gamer.SignedInGamers[who];
            // Needs a gamer in that slot who may purchase content, and the result is true only if
            // the marketplace opened without an exception.
            if (gamer != null && gamer.Privileges.AllowPurchaseContent)
            {
                try
                {
                    Guide.ShowMarketplace(who);
                    b = true;
                }
                catch (Exception) { }
            }

            return b;
        }

        public override bool CanSendMessages(PlayerIndex who)
        {
            return XBLIGUtils.IsSignedInToLive(who);
        }

        public override bool SendToFriends(PlayerIndex who, string message)
        {
            return XBLIGUtils.SendToFriends(who, message);
        }
    }
}
