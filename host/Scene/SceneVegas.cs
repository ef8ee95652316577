// Vegas and True Grit: the VegasModeController with its bet window, the Vegas HUD in the sidebar, the bet info over
// each pile and the Vegas / Grit rows of the main menu.
using TMPro;
using UnityEngine;

namespace SageHost
{
    public static partial class Scene
    {
        static partial void BuildVegas()
        {
            SiegeManager sm = Manager;
            var vmc = Add<VegasModeController>("Vegas Mode Controller");
            sm.vegasManager = vmc;
            vmc.manager = sm;
            vmc.sidebar = SideBar.gameObject;

            // Sidebar: the multiplier box (Vegas) / streak box (tournament), and the pay table it pushes down.
            vmc.content = Obj("Multiplier Box", SideBar, 0f, 2.4f);
            vmc.jackpotText = Text("Jackpot", vmc.content.transform, 0f, 0.4f, "<size=80%>MULTIPLIER</size>");
            vmc.clearBonus = Text("Multiplier", vmc.content.transform, 0f, -0.3f, "x0");
            vmc.multiplierBox = vmc.clearBonus.transform;
            vmc.content.SetActive(false);
            vmc.moveDownForVegas = Obj("Pay Table", SideBar);
            vmc.handValues = Text("Hand Values", vmc.moveDownForVegas.transform, 0f, 0f);
            vmc.scoreBox = sm.txt_score.transform;

            // The New Game button doubles as the Vegas reset box.
            vmc.newGameBG = NewGameSprite;
            vmc.newGameText = NewGameText;
            vmc.newGameTextNormalColor = Rgb(0x393939);
            vmc.newGameBGResetColor = Rgb(0xBE3A46);

            // The row bonuses fly from the piles: +50 bottom row (6-8), +100 middle (3-5), +150 top (0-2). The bet info
            // shows over each pile (on the table, above its cards).
            vmc.onefifties = new[] { Flyaways[0], Flyaways[1], Flyaways[2] };
            vmc.onehundreds = new[] { Flyaways[3], Flyaways[4], Flyaways[5] };
            vmc.fifties = new[] { Flyaways[6], Flyaways[7], Flyaways[8] };
            vmc.bonuses = new PileBonus[9];
            vmc.wagerInfo = new PileBonusInfo[9];
            for (int i = 0; i < 9; i++)
            {
                vmc.bonuses[i] = sm.piles[i].GetComponent<PileBonus>();
                Vector3 at = sm.piles[i].transform.localPosition;
                var info = vmc.wagerInfo[i] = Add<PileBonusInfo>("Wager Info", Table, at.x, at.y + 0.5f);
                info.manager = sm;
                info.inCurve = Curve();
                info.outCurve = Curve();
                info.content = Obj("Pile " + i + " Bet", info.transform);
                info.text = info.content.AddComponent<TextMeshPro>();
                info.content.SetActive(false);
            }

            // The bet window slides up from below the table (local y -3) to betWindowY (3.58) over the cash-in row.
            vmc.betWindow = Obj("Bet Window", Obj("Bet Anchor", Table, 0f, -10f).transform, 0f, -3f);
            Transform w = vmc.betWindow.transform;
            Sprite("Bet Window BG", w, 0f, -0.4f, "betWindow");
            vmc.betValue = Tap("Bet", w, 0f, 0f, vmc.gameObject, "enterBet").gameObject.AddComponent<TextMeshPro>();
            vmc.betValue.text = "BET $50";
            vmc.betBonus = Text("Bet Bonus", w, 0f, -1f);
            vmc.butUpButton_btn = Tap("Bet Up", w, 2.6f, 0f, vmc.gameObject, "betUp");
            vmc.betUpButton = vmc.butUpButton_btn.gameObject;
            vmc.betUpButtonArt = vmc.betUpButton.AddComponent<tk2dSprite>();
            vmc.betUpButtonArt.SetSprite("betUp");
            vmc.betUpButtonText = vmc.betUpButton.AddComponent<TextMeshPro>();
            vmc.betUpButtonText.text = "+";
            vmc.butDownButton_btn = Tap("Bet Down", w, -2.6f, 0f, vmc.gameObject, "betDown");
            vmc.betDownButton = vmc.butDownButton_btn.gameObject;
            vmc.betDownButtonArt = vmc.betDownButton.AddComponent<tk2dSprite>();
            vmc.betDownButtonArt.SetSprite("betDown");
            vmc.betDownButtonText = vmc.betDownButton.AddComponent<TextMeshPro>();
            vmc.betDownButtonText.text = "-";
            vmc.betWindow.SetActive(false);

            // Game over: the share button, turned off in Vegas (no share code is left in the game: it sends
            // toggleTwitterShare, which does nothing).
            Transform tryAgain = sm.tryAgainButton.transform;
            vmc.socialShareButtonDisable = Tap("Share", tryAgain, 0f, -1.5f, sm.gameObject, "toggleTwitterShare");
            vmc.socialShareDisable = vmc.socialShareButtonDisable.gameObject;
            vmc.socialShareDisable.AddComponent<tk2dSprite>().SetSprite("share");

            // Main menu, under Fifteens: the Vegas teaser or Vegas row, then the Grit teaser or Grit row.
            vmc.mainMenuHeight = Obj("Vegas Modes", MainMenu);
            Transform m = vmc.mainMenuHeight.transform;
            vmc.VegasModeTeaser = Obj("Vegas Unlock", m, 0f, 0.9f);
            vmc.vegasTeaser = vmc.VegasModeTeaser.AddComponent<TextMeshPro>();
            vmc.VegasMode = Obj("Vegas Row", m, 0f, 0.9f);
            Button vegas = Tap("Vegas", vmc.VegasMode.transform, 0f, 0f, sm.gameObject, "gotoVegas");
            vegas.gameObject.AddComponent<TextMeshPro>().text = "Vegas Mode";
            vmc.tx_MainMenuCurrentBank = Text("Vegas Bank", vmc.VegasMode.transform, 0f, -0.55f);
            vmc.VegasMode.SetActive(false);
            vmc.TrueGritTeaser = Obj("True Grit Unlock", m, 0f, 0.9f);
            vmc.TrueGritTeaser.AddComponent<TextMeshPro>().text =
                "Reach a Vegas bank of $800 to unlock<#ffffff><b> True Grit Mode";
            vmc.TrueGritTeaser.SetActive(false);
            vmc.TrueGritMode = Obj("Grit Row", m, 0f, 0.9f);
            vmc.gritModeButton = Tap("Grit", vmc.TrueGritMode.transform, 0f, 0f, sm.gameObject, "gotoGrit");
            vmc.gritModeNameText = vmc.gritModeButton.gameObject.AddComponent<TextMeshPro>();
            vmc.gritModeNameText.text = "True Grit Mode";
            vmc.tx_MainMenuCurrentBankGrit = Text("Grit Bank", vmc.TrueGritMode.transform, 0f, -0.55f);
            vmc.TrueGritMode.SetActive(false);
            vmc.pushDownForVegasMode = new[] { vmc.TrueGritTeaser, vmc.TrueGritMode };
            vmc.pushDownForTrueGritMode = new[] { vmc.TrueGritMode };
        }
    }
}
