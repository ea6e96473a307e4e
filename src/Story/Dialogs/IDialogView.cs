/*
 * Contract for a dialog view that shows a configured line together with the story state, and
 * reports back when it is done.
 */
using Assets.Scripts.Utils.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Story.Dialogs
{
    /// <summary>
    /// Interface of a narrative view at game level
    /// </summary>
    public interface IDialogView
    {
        /// <summary>
        /// actionOnComplete defaults to null, so callers may leave out the completion callback.
        /// </summary>
        void Show(Tuple2<DialogConfig, StoryLineState> desc, UnityAction actionOnComplete = null);
        void Dispose();
        void OnDialogTap();

        GameObject gameObject { get; }
    }

}
