/*
 * One grid cell that shows a single character. An enabled slot switches between its hidden and
 * normal sprite, and shows its text only once collected. A disabled slot is a spacer with
 * disabledSprite and no text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Gameplay.Core.Mechanics.Puzzle.Views {
    [RequireComponent(typeof (Image))]
    public class CollectLettersSlot : MonoBehaviour, IPuzzleElement {
        public Sprite normalSprite;
        public Sprite hiddenSprite;
        public Sprite disabledSprite;

        private bool collected;

        private Image image;
        private TextMeshProUGUI text;

        /// <summary>
        /// Init and Validate use these cached references, so they rely on Awake having run before
        /// Init is called.
        /// </summary>
        private void Awake() {
            image = GetComponent<Image>();
            text = GetComponentInChildren<TextMeshProUGUI>();
        }

        public void Init(char letter, bool enabled, bool collected) {
            if (enabled) {
                TileLetter = letter;
                this.collected = collected;
                text.SetText(letter.ToString());
                Validate();
            } else {
                text.enabled = false;
                image.sprite = disabledSprite;
            }
        }

        public bool Collected {
            get { return collected; }
            set {
                collected = value;
                Validate();
            }
        }

        /// <summary>
        /// Slots carry no sprite; puzzles built from slots report letters instead.
        /// </summary>
        public Sprite TileOption {
            get { return null; }
        }

        public char TileLetter { get; private set; }

        /// <summary>
        /// Collected shows the letter on the normal sprite, and uncollected hides the text behind
        /// hiddenSprite.
        /// </summary>
        private void Validate() {
            text.enabled = Collected;
            image.sprite = !Collected ? hiddenSprite : normalSprite;
        }
    }
}
