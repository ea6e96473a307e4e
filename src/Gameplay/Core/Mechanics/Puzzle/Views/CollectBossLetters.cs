/*
 * Shows boss words one by one as puzzle letters are matched, and drives progress displays from the
 * share of words shown. The first letter of each translated word becomes the puzzle content, so
 * element index i stands for words[i]. No element views are generated.
 */
using System.Linq;
using TMPro;
using Assets.Scripts.Gameplay.Core.Field;

namespace Assets.Scripts.Gameplay.Core.Mechanics.Puzzle.Views
{
    public class CollectBossLetters : CollectPuzzleBase
    {
        public string[] words;
        public Utils.UnityEventString updateWord;
        public Utils.UnityEventFloat updateCharacter;
        public Utils.UnityEventFloat updateProgressBar;
        public bool inverseProgress;

        string[] translatedWords;
        int wordsShown;
        string currentWord;

        protected override void Awake()
        {
            // Translation runs before base.Awake, and translatedWords stays index-aligned with
            // words.
            translatedWords = words.Select(x => ApplangaSDK.Unity.Applanga.GetString(x, "NO TRANSLATION")).ToArray();
            base.Awake();
        }

        protected override void OnPuzzleElementsMatched(Controllers.EvPuzzleElementsMatched ev)
        {
            foreach(var index in ev.elementIndexes)
            {
                // Indexes beyond the word list are ignored. Each valid index counts one more word
                // shown and makes that word the current one.
                if(words.Length > index)
                {
                    wordsShown++;
                    currentWord = translatedWords[index];
                    ValidateView();
                }
            }
        }

        protected override void Start()
        {
            base.Start();
            ValidateView();
        }

        void ValidateView()
        {
            updateWord.Invoke(currentWord);

            // The length check keeps Progress from dividing by zero. With 1 of 4 words shown the
            // bar gets 0.25, or 0.75 when inverseProgress is set, while the character always gets
            // 0.25.
            if (words.Length > 0)
            {
                updateProgressBar.Invoke(!inverseProgress ? Progress : 1 - Progress);
                updateCharacter.Invoke(Progress);
            }
        }

        public override int PuzzleElementsCount
        {
            get
            {
                return words.Length;
            }
        }

        protected override IPuzzleElement[] GenerateContent()
        {
            return new IPuzzleElement[0];
        }

        protected override void OnSyncPuzzleContent(Controllers.SyncPuzzleContent ev)
        {
            ev.puzzleLetters = translatedWords.Select(x => x[0]).ToArray();
        }

        protected override void OnSyncSpecialSoundForMatching(SyncPuzzleSoundForMatching ev)
        {
            ev.sound = Utils.Audio.Sound.GameFieldLettersMatched;
        }

        protected override void OnDeactivateLevelFeatures(EvDeactivateLevelFeatures ev)
        {
            gameObject.SetActive(false);
        }

        float Progress
        {
            get
            {
                return wordsShown / (float)words.Length;
            }
        }
    }
}
