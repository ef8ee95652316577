/*
 * Runs the game twice on the same prefs. The second run opens on the menu with Single offered, and
 * tapping it deals nine piles, each ending in a card name that may be marked as bonus, plus one
 * separate bonus card.
 */
using System.Linq;
using Xunit;

namespace SageSolitaire.Tests
{
    public class StartTests
    {
        [Fact]
        public void SingleDeckGameDealsNinePilesAndABonusCard()
        {
            var first = new Game();
            first.Run("wait 3");
            first.Quit();

            var game = new Game(first.Prefs);
            Assert.Contains("Single", game.Run("show").Split('\n').Single(l => l.StartsWith("[Tap]")));
            string screen = game.Run("tap Single", "wait 4", "show");

            var piles = screen.Split('\n').Where(l => l.TrimStart().StartsWith("Pile ")).ToList();
            Assert.Equal(9, piles.Count);
            Assert.All(piles, p => Assert.Matches(@"\[\w+_\w+\]( \(bonus\))?$", p.Trim()));
            Assert.Matches(@"BonusCard: \[\w+_\w+\]", screen);
            Assert.Equal(51, game.Manager.piles.Sum(p => p.cards.Count));
        }
    }
}
