/*
 * Plays the story in the second chapter: the intro dialog, the cut scene and narrative dialogs
 * around a level, the chapter-end dialog, dialog steps whose hero is absent, the tutorial and a
 * feature unlock. Helpers reach the chapter, skip the intro, win levels by tapping free tile pairs
 * that look lists, and read story-point, tutorial and dialog state through EventManager and the
 * loaded ChapterModel. Tests that boot twice on one folder check what is saved, while others
 * change dialog steps in memory before they play. Untranslated texts appear as NO TRANSLATION with
 * their keys, and assertions match on those keys.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Assets.Scripts;
using Assets.Scripts.Story;
using Assets.Scripts.Story.Dialogs;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.Utils;
using Example;
using Xunit;
using static Tests.Play;

namespace Tests
{
    /// <summary>Story points, dialogs, cut scenes, tutorial and feature unlocks, played in the second chapter that example/data/story.json fills.</summary>
    public class StoryTests
    {
        /// <summary>Unlocks the second chapter with the starting keys and goes there through the door pin.</summary>
        static string ToChapterTwo()
        {
            // The drag of 9 brings the door pin into view, and the five-second wait gives the
            // chapter time to load.
            return Play.Do("drag 9", "tap DoorNext", "tap TryUnlockChapter", "wait 5");
        }

        static string SkipIntro()
        {
            // The three taps move through the intro dialog's three lines, and the wait lets the
            // dialog close.
            return Play.Do("tap OnDialogTap", "tap OnDialogTap", "tap OnDialogTap", "wait 3");
        }

        /// <summary>Taps two free tiles with the same face, as look lists them.</summary>
        static bool MatchPair()
        {
            // Parses each tile line that look marks free, groups the lines by face and takes the
            // first face with at least two free tiles; for example, if face 3 is free at two
            // cells, those two cells are tapped. The first and last entries of a group are
            // different cells, because the group has at least two.
            var pair = Regex.Matches(Player.Look(), @"tile (\S+) face (\d+) free").Select(m => (cell: m.Groups[1].Value, face: m.Groups[2].Value))
                .GroupBy(t => t.face).FirstOrDefault(g => g.Count() >= 2);
            if (pair != null)
            {
                Play.Do("tap " + pair.First().cell, "tap " + pair.Last().cell);
            }
            // Returns false when no free pair is left, which is what ends the loop in WinLevel.
            return pair != null;
        }

        static void WinLevel()
        {
            // Keeps matching until look lists no free pair; all the work happens in the loop
            // condition, so the body is empty.
            while (MatchPair())
            {
            }
        }

        static bool Shown(StoryPointType point)
        {
            // Every check uses the same element id: case WDM, chapter 1, index 0, together with
            // the given point type.
            return EventManager.SyncBroadcast(new SyncStoryPointShown(new ElementId(CaseId.WDM, 1, 0, point))).shown;
        }

        static int TutorialStep()
        {
            return EventManager.SyncBroadcast(new SyncTutorialStep()).stepIndex;
        }

        static DialogConfig Dialog(string name)
        {
            // Looks a dialog up by its name with the Dialog_ prefix; First throws when no dialog
            // has that name, which fails the test.
            return UnityEngine.Object.FindObjectOfType<ChapterModel>().dialogs.dialogs.First(d => d.name == "Dialog_" + name);
        }

        [Fact]
        public void ChapterBeginDialogMovesOnByTapAndIsNotReplayedNextRun()
        {
            var folder = NewFolder();
            Play.Boot(folder);
            Assert.Contains("story NormalDialog buttons: OnDialogTap\n  Text: NO TRANSLATION [story_wdm2_intro_1]\n  NameLeft: Gordon", ToChapterTwo());
            Assert.Contains("HUD shown: DialogHUDCharacter", Player.Look());
            Assert.Contains("Text: NO TRANSLATION [story_wdm2_intro_2]\n  NameRight: Marta", Play.Do("tap OnDialogTap"));
            // The back key moves the dialog on, the same as a tap.
            Assert.Contains("Text: NO TRANSLATION [story_wdm2_intro_3]", Play.Do("key back"));
            Play.Do("tap OnDialogTap", "wait 3");
            Assert.DoesNotContain("story NormalDialog", Player.Look());
            Assert.True(Shown(StoryPointType.ChapterBegin));

            // The second boot shows the location HUD and no dialog, because the ChapterBegin point
            // was saved as shown in this folder.
            Play.Boot(folder);
            var screen = Player.Look();
            Assert.DoesNotContain("story NormalDialog", screen);
            Assert.Contains("HUD shown: LocationHUDTop, LocationHUDBottom, LocationHUDScroll", screen);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void LevelStoryPointsPlayCutSceneDialogsAndWindowsAroundTheLevel()
        {
            Play.Boot();
            ToChapterTwo();
            SkipIntro();
            Play.Do("tap OnScreenTap", "tap Pin01");
            // StartLevel plays the street cut scene with the cinema effect, and after its tap the
            // TapToContinue window appears.
            Assert.Contains("story SceneDialog buttons: OnDialogTap\n  Text: NO TRANSLATION [story_wdm2_street_1]\n  NameLeft: Teri", Play.Do("tap StartLevel"));
            Assert.Contains("HUD shown: CinemaEffect, DialogHUDScene", Player.Look());
            Assert.Contains("window TapToContinue", Play.Do("wait 1", "tap OnDialogTap", "wait 2"));
            // Closing that window leads to the hint narrative dialog, and by then the cinema
            // effect is gone.
            Assert.Contains("story NarrativeDialog buttons: OnDialogTap\n  Text: NO TRANSLATION [story_wdm2_hint_1]", Play.Do("tap Close", "wait 3"));
            Assert.DoesNotContain("CinemaEffect", Player.Look());

            // The screen taps dismiss what is shown before and after the first match, and WinLevel
            // then clears the rest of the board.
            Play.Do("tap OnDialogTap", "wait 3", "tap OnScreenTap");
            MatchPair();
            Play.Do("wait 1", "tap OnScreenTap");
            WinLevel();
            Until("story AdvancedNarrativeDialog buttons: OnDialogTap\n  Text: NO TRANSLATION [story_wdm2_found_1]");
            Assert.Contains("window Inbox", Play.Do("tap OnDialogTap", "tap OnDialogTap"));
            // Once the found dialog ends and the Inbox opens, point D counts as shown, but B is
            // marked only after the results window has appeared.
            Assert.True(Shown(StoryPointType.D));
            Assert.False(Shown(StoryPointType.B));
            Assert.Contains("window LevelResults", Play.Do("tap Close", "wait 3"));
            Assert.True(Shown(StoryPointType.B));
            Play.Do("tap Close");
            Until("window MysteryBox");
            Play.Do("tap Box1", "wait 3", "tap TakeReward");
            Until("window FeatureUnlocked");
            // Point C is marked by the time the feature unlock window follows the mystery box
            // reward.
            Assert.True(Shown(StoryPointType.C));
        }

        [Fact]
        public void ChapterEndDialogPlaysBeforeTheNextSceneAndFlagsTheCaseSelection()
        {
            Play.Boot();
            ToChapterTwo();
            SkipIntro();
            Play.Do("tap OnScreenTap");
            // Going back through the previous-chapter door plays the farewell dialog, and
            // ChapterEnd is marked shown only after its tap.
            Assert.Contains("Text: NO TRANSLATION [story_wdm2_farewell_1]\n  NameRight: Teri", Play.Do("drag -9", "tap DoorPrevious"));
            Assert.False(Shown(StoryPointType.ChapterEnd));
            Play.Do("tap OnDialogTap");
            Assert.True(Shown(StoryPointType.ChapterEnd));
            Until("window SelectCase");
        }

        [Fact]
        public void ADialogStepWhoseHeroIsNotThereShowsItsTextAndGoesOn()
        {
            Play.Boot();
            ToChapterTwo();
            SkipIntro();
            // The chapter has no hero prefab for Poirot.
            Dialog("farewell").steps[0].heroId = HeroId.Poirot;
            var screen = Play.Do("tap OnScreenTap", "drag -9", "tap DoorPrevious");
            Assert.Contains("story NormalDialog buttons: OnDialogTap\n  Text: NO TRANSLATION [story_wdm2_farewell_1]\n", screen);
            // When the hero is absent, the name line is dropped, but the text is still shown and
            // the dialog goes on to the case selection.
            Assert.DoesNotContain("NameRight", screen);
            Play.Do("tap OnDialogTap");
            Until("window SelectCase");
        }

        [Fact]
        public void ACutSceneStepWhoseHeroIsNotOnTheSceneShowsItsTextAndGoesOn()
        {
            Play.Boot();
            ToChapterTwo();
            SkipIntro();
            // Only Teri stands on the street cut scene.
            Dialog("street").steps[0].heroId = HeroId.Marta;
            Play.Do("tap OnScreenTap", "tap Pin01");
            var screen = Play.Do("tap StartLevel");
            Assert.Contains("story SceneDialog buttons: OnDialogTap\n  Text: NO TRANSLATION [story_wdm2_street_1]\n", screen);
            // With no matching hero in the cut scene, no name is shown, and the scene still
            // reaches the TapToContinue window.
            Assert.DoesNotContain("NameLeft", screen);
            Assert.Contains("window TapToContinue", Play.Do("wait 1", "tap OnDialogTap", "wait 2"));
        }

        [Fact]
        public void TutorialStepsStartAndEndOnTheirConditionsAndKeyStepsAreSaved()
        {
            var folder = NewFolder();
            Play.Boot(folder);
            ToChapterTwo();
            Assert.Contains("story TutorialView(Clone) buttons: OnScreenTap\n  text: NO TRANSLATION [tutorial_welcome]", SkipIntro());
            var screen = Player.Look();
            Assert.Contains("TutorialView, TutorialFader", screen);
            Assert.DoesNotContain("CaseBoard", screen);
            // While the welcome step is shown, the fader blocks the pin and the case board is
            // hidden.
            Assert.Contains("Pin01 does not respond", Play.Do("tap Pin01"));
            // The screen tap moves the tutorial to step 1, which highlights the first pin; tapping
            // that pin advances to step 2.
            Assert.Contains("text: NO TRANSLATION [tutorial_first_level]\n  highlight MaskRound(Clone)", Play.Do("tap OnScreenTap"));
            Assert.Equal(1, TutorialStep());
            // The case board's condition on the completed step hears of it at once.
            Assert.Contains("text CaseBoard: NO TRANSLATION [location_case_board]", Player.Look());
            Play.Do("tap Pin01");
            Assert.Equal(2, TutorialStep());
            Assert.DoesNotContain("story TutorialView", Player.Look());

            // After the reboot the tutorial view does not come back and the step index is still 2,
            // which shows the step was saved.
            Play.Boot(folder);
            screen = Player.Look();
            Assert.DoesNotContain("story TutorialView", screen);
            Assert.Contains("text CaseBoard", screen);
            Assert.Equal(2, TutorialStep());
            Directory.Delete(folder, true);
        }

        [Fact]
        public void WinningTheThirdLevelUnlocksLightningOnceInTheFeatureUnlockedWindow()
        {
            var folder = NewFolder();
            Play.Boot(folder);
            // Starts from the first pin's pre-level window. Each round wins a level, closes the
            // results, takes the mystery box reward if one appears, and in the first two rounds
            // waits for the next pre-level window.
            Play.Do("tap Pin01");
            for (var level = 1; level <= 3; level++)
            {
                Play.Do("tap StartLevel", "wait 3");
                WinLevel();
                Until("window LevelResults");
                Play.Do("tap Close", "wait 3");
                if (Player.Look().Contains("window MysteryBox"))
                {
                    Play.Do("tap Box1", "wait 3", "tap TakeReward");
                }
                if (level < 3)
                {
                    Until("window PreLevel");
                }
            }
            // After the third win the lightning unlock window appears; closing it does not bring
            // it back, and a reboot on the same folder does not show it again.
            var screen = Until("window FeatureUnlocked");
            Assert.Contains("updateTitle: NO TRANSLATION [ui_consumable_lightning_title]", screen);
            Assert.DoesNotContain("window FeatureUnlocked", Play.Do("tap Close", "wait 5"));

            Play.Boot(folder);
            Assert.DoesNotContain("window FeatureUnlocked", Player.Look());
            Directory.Delete(folder, true);
        }
    }
}
