// The shop, the special offer and lives, run through the match-3 start view: the free gift every 4 hours,
// the coin lot, store purchases (the store stand-in refuses them unpaid unless a test makes the next one pay), the
// super offer, the lives' clock and cap, rewarded videos and lives bought with coins.
using System;
using System.IO;
using System.Linq;
using Assets.MeldeFen.Common.Utils;
using Assets.Scripts.Domain;
using Assets.Scripts.View;
using State;
using UnityEngine.Purchasing;
using Xunit;

namespace Tests
{
    public class ShopTests
    {
        // A returning player's save: the sign-in question answered, dated today; the gift last taken 5 hours ago.
        private static JsonSave Player() => new JsonSave
        {
            Version = 20, today = DateTime.UtcNow.ToString("yyyy-MM-dd"), Events = { "google_auth_ask", "open_apparels_patch" },
            hints = 10, lastFreeDate = DateTime.UtcNow.AddHours(-5)
        };

        private static string Start(JsonSave save, string scene = "M3Scene", string remoteConfig = null)
        {
            var folder = Game.NewFolder();
            File.WriteAllText(Path.Combine(folder, "save.json"), FileUtils_M3Core.Serialize(save));
            return remoteConfig == null ? Game.Start(scene, folder) : Game.Start(scene, folder, remoteConfig);
        }

        private static JsonSave Save => StateHolder.Instance.Save;

        private static JsonSave SaveFile(string folder) =>
            FileUtils_M3Core.Deserialize<JsonSave>(File.ReadAllText(Path.Combine(folder, "save.json")));

        private static bool Shows(string end) => Game.Shown().Any(l => l.EndsWith(end));

        // The next store purchase pays, and the hook is off again whatever happens.
        private static void Paid(string click)
        {
            StoreStandIn.CompleteNextPurchase = true;
            try { Game.Do(click); }
            finally { StoreStandIn.CompleteNextPurchase = false; }
        }

        // --- The shop ---

        [Fact]
        public void ShopGivesTheFreeGiftThenWaitsAndSellsTheCoinLot()
        {
            var save = Player();
            save.coins = 250;
            var folder = Start(save);
            Game.Do("click LevelsView.OpenShop");
            Assert.True(Shows("ShopView/Resources/Coins \"250\""));

            Game.Do("click Free"); // 1 hint and 10 coins
            Assert.Equal((11, 260), (Save.hints, Save.coins));
            Assert.True((DateTime.UtcNow - Save.lastFreeDate).TotalSeconds < 5);
            Assert.Contains(Game.Shown(), l => l.Contains("Item(Clone)/TimerText \"Next in 3:59:"));
            Assert.False(Shows("Button/Text \"Free\""));

            Game.Do("click 200"); // the coin lot: 3 hints for 200 coins
            Game.Do("wait 2");
            Assert.Equal((14, 60), (Save.hints, Save.coins));
            Assert.Equal((14, 60), (SaveFile(folder).hints, SaveFile(folder).coins));
            Assert.True(Shows("ShopView/Resources/Coins \"60\""));
        }

        [Theory]
        [InlineData(-239, false)]
        [InlineData(-241, true)]
        public void TheFreeGiftComesBackFourHoursAfterTheLast(int minutesAgo, bool free)
        {
            var save = Player();
            save.lastFreeDate = DateTime.UtcNow.AddMinutes(minutesAgo);
            Start(save);
            Game.Do("click LevelsView.OpenShop");
            Assert.Equal(free, Shows("Button/Text \"Free\""));
            Assert.Equal(!free, Game.Shown().Any(l => l.Contains("TimerText \"Next in 0:")));
        }

        [Fact]
        public void TooFewCoinsForTheCoinLotOpenTheMessageThenTheShop()
        {
            var save = Player();
            save.coins = 150;
            Start(save);
            Game.Do("click LevelsView.OpenShop");
            Game.Do("click 200");
            Game.Do("wait 1");
            Assert.Equal((10, 150), (Save.hints, Save.coins));
            Assert.True(Shows("MessageView/Text \"Not enough coins. Visit the shop?\""));
            Assert.DoesNotContain("ShopView", Game.Shown());

            Game.Do("click MessageView.Click");
            Assert.Contains("ShopView", Game.Shown());
        }

        [Fact]
        public void AStorePurchaseIsCreditedOnlyWhenPaidAndOnce()
        {
            var folder = Start(Player());
            Game.Do("click LevelsView.OpenShop");

            Game.Do("click $9.99"); // 140 hints, 750 coins and a rainbow bomb: refused unpaid
            Game.Do("wait 3");
            Assert.Equal((10, 0, 0, 3), (Save.hints, Save.coins, Save.purchases, Save.Boosters["RainbowBomb"]));

            Paid("click $9.99");
            Game.Do("wait 3");
            Assert.Equal((150, 750, 1, 4), (Save.hints, Save.coins, Save.purchases, Save.Boosters["RainbowBomb"]));
            Assert.Equal(1, Save.iapConversions["1"]);
            Assert.Equal((150, 750, 1), (SaveFile(folder).hints, SaveFile(folder).coins, SaveFile(folder).purchases));
            Assert.True(Shows("ShopView/Resources/Hints \"150\""));

            Game.Do("click $9.99"); // the store pays once: the next one is refused again
            Game.Do("wait 3");
            Assert.Equal((150, 750, 1), (Save.hints, Save.coins, Save.purchases));
        }

        // In the tree a price its coins can't pay (an outfit's, ApparelItem) asks to visit the shop, which then closes
        // once a purchase is credited.
        [Fact]
        public void TheTreesShortfallOpensTheShopWhichClosesWhenDone()
        {
            Start(Player(), "TreeScene");
            var bought = false;
            Save.TrySpendCoins(30, () => bought = true);
            Assert.False(bought);
            Game.Do("wait 1");
            Game.Do("click MessageView.Click");
            Game.Do("wait 1");
            Assert.Contains("ShopView", Game.Shown());
            Paid("click $4.99");
            Game.Do("wait 3");
            Assert.Equal((75, 250, 1), (Save.hints, Save.coins, Save.purchases));
            Assert.DoesNotContain("ShopView", Game.Shown()); // closes when done
        }

        // --- The special offer ---

        // Past level 17, a player who never paid gets the offer of the remote config's type a second after the level's
        // start view opens, for twelve hours.
        [Fact]
        public void TheSuperOfferOpensAndItsPurchaseIsCreditedOnlyWhenPaid()
        {
            var save = Player();
            save.currentM3Puzzle = 18;
            Start(save, remoteConfig: "{\"FIRST_SPECIAL_OFFER_TYPE\": 1}");
            Assert.True(Shows("M3StartView/levelTitle \"Level 18\""));
            Assert.Null(Save.superOffer);
            Game.Do("wait 1"); // the offer opens by itself; closed, its button on the start view opens it again
            var ends = Save.superOffer.ends;
            Assert.InRange((ends - DateTime.UtcNow).TotalHours, 11.9, 12);
            Game.Do("click SpecialOfferView/btnClose");
            Assert.Contains(Game.Shown(), l => l.StartsWith("M3StartView/SpecialOfferTimeText \"11:59:"));

            Game.Do("click M3StartView/BottomRight/SpecialOfferButton");
            Assert.True(Shows("SpecialOfferView/newPrice \"$0.99\""));
            Assert.True(Shows("SpecialOfferView/oldPrice \"$9.99\""));
            Assert.True(Shows("SpecialOfferView/discountValue \"-90%\""));
            Assert.True(Shows("Center/RainbowBomb(Clone) [DLSRainbowBombs]")); // its two bonuses
            Assert.True(Shows("Center/Pickaxe(Clone) [DLSPickaxe]"));
            var pickaxes = Save.pickaxes;

            Game.Do("click SpecialOfferView/btnBuy");
            Assert.Equal((10, 0, ends), (Save.hints, Save.purchases, Save.superOffer.ends));

            Paid("click SpecialOfferView/btnBuy"); // the 140 hints of the $9.99 lot
            Game.Do("wait 2");
            Assert.Equal((150, 1), (Save.hints, Save.purchases));
            Assert.Equal((4, 4, pickaxes + 1), (Save.Boosters["Rainbow"], Save.Boosters["Bombs"], Save.pickaxes));
            Assert.True(Save.superOffer.ends <= DateTime.UtcNow);
            Assert.DoesNotContain("SpecialOfferView", Game.Shown());
            Assert.False(Shows("SpecialOfferButton (button)")); // the offer is over
        }

        [Theory]
        [InlineData(1, true)]
        [InlineData(-1, false)]
        public void TheSuperOfferButtonShowsOnlyWhileTheOfferRuns(int hoursLeft, bool shown)
        {
            var save = Player();
            save.superOffer = new JsonOffer { number = 2, ends = DateTime.UtcNow.AddHours(hoursLeft) };
            Start(save);
            Assert.Equal(shown, Shows("M3StartView/BottomRight/SpecialOfferButton (button)"));
        }

        // --- Lives ---

        [Fact]
        public void ALifeComesBackAfterTwentyFiveMinutesAndPlayingSpendsOne()
        {
            var save = Player();
            save.lives = 4;
            save.lastSpentLifeDate = DateTime.UtcNow.AddMinutes(-26);
            Start(save);
            Assert.Equal(5, Save.lives);
            Assert.True(Shows("M3StartView/lifeCountTextMesh \"5\""));

            Game.Do("click M3StartView.Click");
            Game.Do("wait 1");
            Assert.Equal(4, Save.lives);
            Assert.True((DateTime.UtcNow - Save.lastSpentLifeDate).TotalSeconds < 5);

            Game.Do("wait 5");
            Assert.Equal(4, Save.lives); // game time runs, the clock does not: no life yet
        }

        [Theory]
        [InlineData(2, 80, 5)] // three steps, then full
        [InlineData(2, 60, 4)] // two steps; the clock keeps the 10 minutes towards the next
        [InlineData(0, 600, 5)] // never more than five
        [InlineData(3, -30, 3)] // a date in the future is taken as now
        public void LivesCatchUpOnePerTwentyFiveMinutesUpToFive(int lives, int minutesAgo, int expected)
        {
            var save = Player();
            save.lives = lives;
            save.lastSpentLifeDate = DateTime.UtcNow.AddMinutes(-minutesAgo);
            var folder = Start(save, "TreeScene");
            Assert.Equal(expected, Save.lives);
            Assert.Equal(expected, SaveFile(folder).lives);
            if (minutesAgo == 60) Assert.InRange((DateTime.UtcNow - Save.lastSpentLifeDate).TotalMinutes, 9.9, 10.1);
            if (minutesAgo < 0) Assert.True(Save.lastSpentLifeDate <= DateTime.UtcNow);
        }

        [Theory]
        [InlineData(8, true)]
        [InlineData(9, false)]
        public void AWatchedVideoGivesALifeBackNineTimesADay(int watched, bool canWatch)
        {
            var save = Player();
            save.lives = 3;
            save.watchedRewardedVideosToday = watched;
            Start(save);
            Assert.Equal(canWatch, Shows("M3StartView/RestoreLife (button)"));
            if (!canWatch) return;
            Game.Do("click M3StartView.RestoreLife"); // the video plays to its end
            Game.Do("click MessageView.Click");
            Assert.Equal((4, 9), (Save.lives, Save.watchedRewardedVideosToday));
            Assert.False(Shows("M3StartView/RestoreLife (button)")); // that ad is spent
        }

        [Fact]
        public void TheVideoCountStartsAgainOnANewDay()
        {
            var save = Player();
            save.today = DateTime.UtcNow.AddDays(-1).ToString("yyyy-MM-dd");
            save.watchedRewardedVideosToday = 9;
            Start(save, "TreeScene");
            Assert.Equal(0, Save.watchedRewardedVideosToday);
            Assert.True(StateHolder.Instance.CanWatchRewardedVideo);
        }

        [Theory]
        [InlineData(250, 5, 0)]
        [InlineData(100, 0, 100)]
        public void LivesAreBoughtWithCoinsWhenOutOfLives(int coins, int lives, int coinsLeft)
        {
            var save = Player();
            save.lives = 0;
            save.lastSpentLifeDate = DateTime.UtcNow;
            save.coins = coins;
            Start(save);
            Game.Do("click M3StartView.AddLives");
            Assert.True(Shows("M3OutOfLivesView/Price \"250\""));
            Game.Do("click M3OutOfLivesView.Click");
            Game.Do("wait 1");
            Assert.Equal((lives, coinsLeft), (Save.lives, Save.coins));
            Assert.Equal(lives == 0, Shows("MessageView/Text \"Not enough coins. Visit the shop?\""));
        }
    }
}
