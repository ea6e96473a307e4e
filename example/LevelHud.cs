// The game HUD's power-up buttons, as the HUD prefab holds them: one per power-up, its count, its cooldown, its tap.
using System.Linq;
using System.Text;
using Assets.Scripts.Gameplay.Consumables;
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Gameplay.Core.Mechanics.FreeItem.Views;
using Assets.Scripts.Gameplay.Core.Mechanics.Puzzle.Views;
using Assets.Scripts.Gameplay.Tutorial;
using Assets.Scripts.Localization;
using Assets.Scripts.UI.PowerUps;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>
    /// AddPowerUps and BossView build HUD parts; Goal reads the running scene and returns text.
    /// </summary>
    public static class LevelHud
    {
        /// <summary>
        /// This order is the order of the power-up slots under the HUD, and each type is paired
        /// with its tutorial anchor id.
        /// </summary>
        static readonly (ConsumableType type, TutorialAnchorId anchor)[] PowerUps =
        {
            (ConsumableType.Hint, TutorialAnchorId.PowerUpHint), (ConsumableType.Shuffle, TutorialAnchorId.PowerUpShuffle),
            (ConsumableType.Highlight, TutorialAnchorId.PowerUpHighlight), (ConsumableType.Lightning, TutorialAnchorId.PowerUpLightning)
        };

        /// <summary>Buttons named UsePowerUp + type; the count shown as "type: N", a "typeCooldown" mark while the handler cools down.</summary>
        public static void AddPowerUps(GameObject hud)
        {
            foreach (var (type, anchor) in PowerUps)
            {
                // For Hint, the slot is a child named Hint that carries both the bar view and the
                // button component.
                var slot = Prefab.Child(hud, type.ToString(), typeof(ConsumableBarView), typeof(PowerUpButton));
                var bar = slot.GetComponent<ConsumableBarView>();
                bar.type = type;
                bar.buyWindowID = Assets.Scripts.UI.Windows.WindowID.BuyPowerUp;
                // The count text is a grandchild with the same name as its slot, for example Hint
                // under Hint.
                var count = Prefab.Child(slot, type.ToString(), typeof(Text), typeof(LimitedNumberProvider)).GetComponent<LimitedNumberProvider>();
                bar.consumableCountChanged.AddListener(count.UpdateValue);
                var button = slot.GetComponent<PowerUpButton>();
                button.type = type;
                // The cooldown text starts hidden, and the button's cooldown event switches it on
                // and off.
                var cooldown = Prefab.Child<Text>(slot, type + "Cooldown");
                cooldown.text = "cooling down";
                cooldown.gameObject.SetActive(false);
                button.cooldown.AddListener(cooldown.gameObject.SetActive);
                // For Hint, the button is named UsePowerUpHint and calls that slot's
                // PowerUpButton.UsePowerUp.
                bar.button = Prefab.Button(slot, "UsePowerUp" + type, button.UsePowerUp);
                // The anchor sits on the slot but points the tutorial's touch at the button.
                var tutorial = slot.AddComponent<TutorialAnchor>();
                tutorial.id = anchor;
                tutorial.touchTarget = bar.button.gameObject;
            }
        }

        /// <summary>The level's goal as the player sees it: the goal panel's elements, collected or not, and the clue items with their targets.</summary>
        public static string Goal()
        {
            var text = new StringBuilder();
            // Only active elements count; the casts let one loop read both IPuzzleElement members
            // and the object's name.
            foreach (var element in Object.FindObjectsOfType<MonoBehaviour>().OfType<IPuzzleElement>().Cast<MonoBehaviour>().Where(e => e.gameObject.activeInHierarchy))
            {
                var letter = ((IPuzzleElement) element).TileLetter;
                // An element whose letter is '\0' is left out.
                if (letter == '\0')
                {
                    continue;
                }
                // A letter above space is printed: Piece2 with letter B, collected, gives "goal
                // Piece2 B collected". A letter at or below space prints no letter.
                text.AppendLine("goal " + element.name + (letter > ' ' ? " " + letter : "") + (((IPuzzleElement) element).Collected ? " collected" : " to collect"));
            }
            foreach (var clue in Object.FindObjectsOfType<ClueItem>().Where(c => c.gameObject.activeInHierarchy))
            {
                // Produces a line such as "clue ClueItem1 at 2,3 target 4,5 freed"; the word freed
                // appears only when isFree is set.
                text.AppendLine("clue " + clue.name + " at " + clue.CellCoord.x + "," + clue.CellCoord.y + " target " + clue.target.CellCoord.x + "," + clue.target.CellCoord.y + (clue.isFree ? " freed" : ""));
            }
            return text.ToString();
        }

        /// <summary>A boss goal panel: placeholder piece art, and its word and progress events shown as texts.</summary>
        public static void BossView(CollectPuzzleBase view)
        {
            if (view is CollectBossPuzzles puzzles)
            {
                // Boss puzzles get a single placeholder sprite named BossPiece and a Progress
                // text.
                puzzles.sprites = new[] { new Sprite { name = "BossPiece" } };
                puzzles.updateProgressBar.AddListener(Prefab.Child<Text>(view.gameObject, "Progress").SetProgress);
            }
            else if (view is CollectBossLetters letters)
            {
                // Boss letters get a Progress text and a Word text.
                letters.updateProgressBar.AddListener(Prefab.Child<Text>(view.gameObject, "Progress").SetProgress);
                letters.updateWord.AddListener(Prefab.Child<Text>(view.gameObject, "Word").SetText);
            }
        }

        static void SetProgress(this Text text, float progress)
        {
            // Truncates rather than rounds: 0.456 gives (int)45.6 = 45, so "45%", and 1 gives
            // "100%".
            text.text = (int) (progress * 100f) + "%";
        }

        static void SetText(this Text text, string value)
        {
            // An extension method, so a Text can be passed as a method group to a string event.
            text.text = value;
        }
    }
}
