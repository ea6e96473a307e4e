/*
 * Inspector-set holder for the dialog configs plus a lastUsedDialogId byte.
 */
using UnityEngine;

namespace Assets.Scripts.Story.Dialogs
{
    public class DialogsCollection : MonoBehaviour
    {
        public byte lastUsedDialogId;
        public DialogConfig[] dialogs;
    }
}
