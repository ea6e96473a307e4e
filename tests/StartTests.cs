/*
 * Checks the game right after boot: the location HUD, the starting balances, the 25 pins with only
 * the first level unlocked, which pins can be tapped as the location is dragged, the pre-level
 * window with the back key, and that the pause window stops the level timer. Each test boots a
 * fresh game and asserts on the text that Play.Do and Player.Look return.
 */
using Assets.Scripts.Gameplay.Location.Pin;
using Example;
using UnityEngine;
using Xunit;
using static Tests.Play;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void GameStartsIntoChapterOneLocation()
        {
            Play.Boot();
            var screen = Player.Look();
            Assert.Contains("HUD shown: LocationHUDTop, LocationHUDBottom, LocationHUDScroll", screen);
            Assert.Contains("balances: Life 5, Coins 200, Keys 3", screen);
            Assert.Equal(25, Object.FindObjectsOfType<Pin>().Length);
            Assert.Contains("pin Pin01 Level level 1 unlocked", screen);
            Assert.Contains("pin Pin02 Level level 2 locked", screen);
        }

        [Fact]
        public void DraggingTheLocationBringsPinsIntoViewAndOnlyThoseCanBeTapped()
        {
            Play.Boot();
            Assert.Contains("pins in view: Pin01, Pin02\n", Player.Look());
            Assert.Contains("DoorNext is not in view", Play.Do("tap DoorNext"));
            // A drag of 4 moves the view so that only pins 12 and 13 are in view, and the first
            // pin can no longer be tapped.
            Play.Do("drag 4");
            Assert.Contains("pins in view: Pin12, Pin13\n", Player.Look());
            Assert.Contains("Pin01 is not in view", Play.Do("tap Pin01"));
            // A further drag of 9 brings the next-chapter door into view, and tapping it opens the
            // chapter unlock window.
            Assert.Contains("window UnlockChapter", Play.Do("drag 9", "tap DoorNext"));
            // With the unlock window open, a drag back does not move the location.
            Assert.Contains("the location does not scroll", Play.Do("drag -9"));
        }

        [Fact]
        public void LevelPinOpensPreLevelAndBackKeyClosesIt()
        {
            Play.Boot();
            Assert.Contains("window PreLevel", Play.Do("tap Pin01"));
            // While the pre-level window is open the locked second pin does not respond, and after
            // back closes the window, tapping that pin still opens no window.
            Assert.Contains("Pin02 does not respond", Play.Do("tap Pin02"));
            Assert.Contains("no window open", Play.Do("key back"));
            Assert.DoesNotContain("window", Play.Do("tap Pin02") + Play.Do("look"));
        }

        [Fact]
        public void PauseWindowStopsTheLevelTimer()
        {
            Play.Boot();
            Play.Do("tap Pin01", "tap StartLevel", "wait 3");
            Assert.Contains("window Pause", Play.Do("key back"));
            // The open pause window blocks taps on the playfield cell.
            Assert.Contains("1,0,0 does not respond", Play.Do("tap 1,0,0"));
            // TimeLeft must stay the same through five paused seconds, and after the window is
            // closed, five more seconds must lower it.
            var paused = TimeLeft();
            Play.Do("wait 5");
            Assert.Equal(paused, TimeLeft());
            Assert.Contains("no window open", Play.Do("tap Close"));
            Play.Do("wait 5");
            Assert.True(TimeLeft() < paused);
        }
    }
}
