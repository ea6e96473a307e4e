/*
 * Exercises settings, music and sound, analytics, remote statistics, the hero viewer and the debug
 * tools by booting the example game through Play and driving it with scripted taps, waits and key
 * presses. Each test asserts on substrings of the text that Play.Do, Player.Look or Heard returns,
 * so expected strings must match that text exactly, newlines included. Tests that pass a folder
 * from NewFolder to Play.Boot can boot twice on the same folder to check what survives a restart,
 * and they delete the folder at the end. Some tests change loaded prefabs or scene objects after
 * boot and before the taps that use them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.Localization;
using Assets.Scripts.Story;
using Assets.Scripts.Story.Dialogs;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Audio;
using Assets.Scripts.Utils.RemoteLogger;
using Example;
using UnityEngine;
using Xunit;
using static Tests.Play;
using DebugConsole = Assets.Scripts.Utils.Diagnostics.Console.Console;

namespace Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SettingsKeepMusicSoundAndLanguageBetweenRuns()
        {
            var folder = NewFolder();
            Play.Boot(folder);
            var localeChanges = 0;
            // Counts EvLocaleChanged broadcasts from this point on; the assertion below expects
            // exactly one after the single language tap.
            EventManager.Subscribe<EvLocaleChanged>(ev => localeChanges++);
            var screen = Play.Do("tap OpenSettings");
            Assert.Contains("MusicOn: on", screen);
            Assert.Contains("updateVersion: Version 1.0.0", screen);
            // The id shown on the settings screen must equal the one that a SyncUserID broadcast
            // returns at the same moment.
            Assert.Contains("updateDaltavikId: UserId: " + EventManager.SyncBroadcast(new SyncUserID()).userId, screen);
            // One tap each flips music and sound from their default on state, and German is chosen
            // so that both the language line and the event count change.
            screen = Play.Do("tap ToggleMusic", "tap ToggleSound", "tap SetLocaleDe", "look");
            Assert.Contains("MusicOff: off", screen);
            Assert.Contains("SoundOff: off", screen);
            Assert.Contains("language: de", screen);
            Assert.Equal(1, localeChanges);

            // Booting again on the same folder starts a new run, and the settings must come back
            // as they were left, with no further taps on them.
            Play.Boot(folder);
            screen = Play.Do("tap OpenSettings", "look");
            Assert.Contains("MusicOff: off", screen);
            Assert.Contains("SoundOff: off", screen);
            Assert.Contains("language: de", screen);
            // Removes the folder that NewFolder named; this line is reached only if every
            // assertion above passed, because a failed assertion throws.
            Directory.Delete(folder, true);
        }

        [Fact]
        public void MusicFadesToTheLevelThemeAndMovesToItsNextClip()
        {
            Play.Boot();
            // The five seconds after the level starts give the switch from the location theme to
            // the level theme time to happen.
            var heard = Heard("tap Pin01", "tap StartLevel", "wait 5");
            Assert.Contains("audio SoundManager(Clone) plays LevelPinActive", heard);
            // The location theme must stop right before the level theme's first clip starts, with
            // no line in between, so both lines are checked as one string.
            Assert.Contains("audio MusicManager(Clone) stops Location1\naudio MusicManager(Clone) plays LevelPlayfulMystery1", heard);
            // Within ten more seconds the theme must move on to its second clip.
            Assert.Contains("audio MusicManager(Clone) plays LevelPlayfulMystery2", Heard("wait 10"));
        }

        [Fact]
        public void SoundOffPlaysNoEffectsAndMusicOffPlaysSilent()
        {
            Play.Boot();
            // Both switches are flipped in the settings window, and the window is closed before
            // the level, so the level starts with sound and music off.
            Play.Do("tap OpenSettings", "tap ToggleSound", "tap ToggleMusic", "tap Close");
            var heard = Heard("tap Pin01", "tap StartLevel", "wait 5");
            Assert.DoesNotContain("SoundManager(Clone) plays", heard);
            // With music off the level theme still starts its clip, but the clip is marked silent.
            Assert.Contains("audio MusicManager(Clone) plays LevelPlayfulMystery1 (silent)", heard);
        }

        [Fact]
        public void MusicSwitchedOffDuringAThemeFadeKeepsTheNextClipSilent()
        {
            Play.Boot();
            // The back key two seconds into the level opens the pause window, where music is
            // switched off while the theme change may still be running; the clip that starts
            // afterwards must still be silent.
            var heard = Heard("tap Pin01", "tap StartLevel", "wait 2", "key back", "tap ToggleMusic", "tap Close", "wait 5");
            Assert.Contains("audio MusicManager(Clone) plays LevelPlayfulMystery1 (silent)", heard);
        }

        [Fact]
        public void ThemeForTheTimeLeftWaitsForTheLoopingClipThenPlaysItsClipsOnceWithTheirGap()
        {
            Play.Boot();
            var themes = UnityEngine.Object.FindObjectOfType<MusicManager>().themes;
            var level = themes.First(t => t.id == MusicTheme.LevelPlayfulMystery);
            // Cuts the level theme down to its first clip, so it loops on that clip instead of
            // moving on to a next one.
            level.clips = level.clips.Take(1).ToArray();
            var end = themes.First(t => t.id == MusicTheme.LevelTenseDanger);
            // Makes the end theme play each clip once, with a three-second gap between clips.
            end.loop = false;
            end.delayInSec = 3;
            var prefab = UnityEngine.Object.FindObjectOfType<ChapterModel>().levels.levels[0];
            // The first level switches to the end theme at 90 percent of its time left. These
            // changes act on objects loaded by this boot, so they must be made before the level
            // starts.
            prefab.musicThemeAtEndOfLevel = MusicTheme.LevelTenseDanger;
            prefab.overrideMusicThemeOnTimeLeft = true;
            prefab.percentageOfTimeLeftForMusicSwitch = 90;
            var heard = Heard("tap Pin01", "tap StartLevel");
            // Polls one second at a time, for up to 30 seconds, until the end theme's first clip
            // is heard, so the timing checks below count from that moment.
            for (var i = 0; i < 30 && !heard.Contains("plays LevelTenseDanger1"); i++)
            {
                heard += Heard("wait 1");
            }
            Assert.Contains("plays LevelPlayfulMystery1 (loop)", heard);
            Assert.Contains("plays LevelTenseDanger1", heard);
            // The second end clip must not start within 11 seconds but must start within 3 more,
            // which brackets the first clip plus the three-second gap; with looping off, nothing
            // from the theme plays in the following 30 seconds.
            Assert.DoesNotContain("plays LevelTenseDanger2", Heard("wait 11"));
            Assert.Contains("plays LevelTenseDanger2", Heard("wait 3"));
            Assert.DoesNotContain("plays LevelTenseDanger", Heard("wait 30"));
        }

        [Fact]
        public void LevelEventsReachTheAnalytics()
        {
            Play.Boot();
            // Starts the first level and then forces an exit from it, which the checks below
            // expect to be reported as a failure that costs one life.
            var heard = Heard("tap Pin01", "tap StartLevel", "wait 3", "key back", "tap OpenExitLevelConfirmation", "tap ForceExitToLocation", "wait 3");
            // The same level is reported as WDM-1 on one channel and as WDM-001 on another, so
            // each format is checked separately.
            Assert.Contains("Daltavik.TrackLevelStartEvent level=WDM-1", heard);
            Assert.Contains("Answers.LogLevelStart level=WDM-001", heard);
            Assert.Contains("Analytics.CustomEvent LevelStarted {case=WDM, chapter=0, index=0", heard);
            Assert.Contains("Daltavik.TrackLevelFailedEvent level=WDM-1", heard);
            Assert.Contains("Analytics.CustomEvent LevelFailed", heard);
            Assert.Contains("Answers.LogLevelEnd level=WDM-001 score=0 success=False", heard);
            Assert.Contains("Analytics.CustomEvent ConsumableSpent {type=Life, count=1", heard);
        }

        [Fact]
        public void RemoteStatisticsAreOffByDefaultAndSendTheLevelWhenSwitchedOn()
        {
            Play.Boot();
            // With no saved preference the remote logger stays disabled, so no enable line is
            // heard during a level.
            Assert.DoesNotContain("Remote logger Enabled", Heard("tap Pin01", "tap StartLevel", "wait 3"));

            // The statistics request is sent to a local HttpListener on a port that was found free
            // just before.
            var port = FreePort();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                // Starts waiting for the first request before the game runs, so a request sent
                // during the level is not missed.
                var request = listener.GetContextAsync();
                var folder = NewFolder();
                Directory.CreateDirectory(folder);
                // Writes a preferences file with the remoteLogger int set to 1, so that the boot
                // on this folder finds the logger switched on.
                File.WriteAllText(Path.Combine(folder, "playerprefs.json"), "{\"ints\":{\"remoteLogger\":1}}");
                Play.Boot(folder);
                // The statistics object exists only once the scene has loaded, so its URL is
                // redirected to the listener after boot and before the level starts.
                UnityEngine.Object.FindObjectOfType<RemoteStatistics>().googleScriptUrl = "http://127.0.0.1:" + port + "/statistics";
                // A device in Korean: the level's start time reads with Korean letters, e.g. "2026. 12. 18. 오후 4:06:29".
                var culture = CultureInfo.CurrentCulture;
                CultureInfo.CurrentCulture = new CultureInfo("ko-KR");
                // The culture is restored in finally, so a failing step cannot leave
                // CurrentCulture changed for code that runs later on this thread.
                try
                {
                    Play.Do("tap Pin01", "tap StartLevel", "wait 3", "key back", "tap OpenExitLevelConfirmation", "tap ForceExitToLocation", "wait 3");
                }
                finally
                {
                    CultureInfo.CurrentCulture = culture;
                }

                // Waits up to 20 seconds for the statistics request, then closes the response so
                // the request gets an answer.
                Assert.True(request.Wait(TimeSpan.FromSeconds(20)));
                var query = request.Result.Request.Url.Query;
                request.Result.Response.Close();
                Assert.StartsWith("?deviceId=" + EventManager.SyncBroadcast(new SyncUserID()).userId, query);
                // In the query, event 1 is the level start and event 2 is the completion, which
                // reports False after the forced exit.
                Assert.Contains("&p_1_2=Start&p_1_3=1&p_1_4=1&p_1_5=1&", query);
                Assert.Contains("&p_2_2=Complete&p_2_3=False", query);
                // Plus signs are turned back into spaces before unescaping, so an escaped %2B
                // would still decode to a plus sign; the match then checks that the Korean morning
                // or afternoon marker reached the time that was sent.
                var startTime = Uri.UnescapeDataString(Regex.Match(query, "startTime=([^&]*)").Groups[1].Value.Replace('+', ' '));
                Assert.Matches("오[전후]", startTime);
                Directory.Delete(folder, true);
            }
        }

        static int FreePort()
        {
            // Binding to port 0 lets the system pick an unused loopback port, which is read and
            // then released for the HttpListener to use.
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            var port = ((IPEndPoint) socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }

        [Fact]
        public void HeroViewerBrowsesHeroesPosesAndEmotions()
        {
            Play.Boot();
            // Loaded while a level starts with input locked: the scene change resets the lock, and the engine's trigger hits follow it.
            Play.Do("tap Pin01", "tap StartLevel", "scene HeroViewer");
            Assert.False(EventManager.SyncBroadcast(new SyncModeState(Mode.PlayerInputLocked)).enabled);
            Assert.True(Physics.queriesHitTriggers);
            var screen = Player.Look();
            Assert.Contains("text HeroAnimation: poirot_idle1\n", screen);
            Assert.Contains("text HeroEmotion: Neutral1\n", screen);
            screen = Play.Do("tap SwitchEmotion", "look");
            // Any emotion name other than None is accepted after the switch.
            Assert.Matches("text HeroEmotion: (?!None\n)\\w+\n", screen);
            Assert.Contains("text HeroAnimation: poirot_idle2\n", Play.Do("tap SwitchPose", "wait 2", "look"));
            // Teri's first pose is not the Idle1 that the viewer asks for; Gordon's first pose has no idle delay.
            var heroes = UnityEngine.Object.FindObjectOfType<HeroViewer>().heroesPrefabs;
            heroes[1].posesDesc[0].id = HeroPoseId.TalkOnPhone;
            heroes[2].posesDesc[0].maxDelayInSec = heroes[2].posesDesc[0].minDelayInSec = 0f;
            Assert.Contains("text HeroAnimation: teri_idle1\n", Play.Do("tap SwitchToNextCharacter", "look"));
            Assert.Contains("text HeroAnimation: teri_idle2\n", Play.Do("wait 2", "tap SwitchPose", "wait 2", "look"));
            Assert.Contains("text HeroAnimation: gordon_idle1\n", Play.Do("tap SwitchToNextCharacter", "look"));
            Assert.Contains("text HeroAnimation: gordon_idle2\n", Play.Do("tap SwitchPose", "wait 2", "look"));
            // Going back from the third hero lands on the second one again, which shows its first
            // idle pose.
            Assert.Contains("text HeroAnimation: teri_idle1\n", Play.Do("tap SwitchToPreviousCharacter", "look"));
        }

        [Fact]
        public void CheatsAndConsoleRemoveThemselves()
        {
            Play.Boot();
            // The Cheats prefab instance is still in the scene by name, while the Cheats component
            // and the debug console are both gone after boot.
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.name == "Cheats(Clone)");
            Assert.Null(UnityEngine.Object.FindObjectOfType<Cheats>());
            Assert.Null(UnityEngine.Object.FindObjectOfType<DebugConsole>());
        }
    }
}
