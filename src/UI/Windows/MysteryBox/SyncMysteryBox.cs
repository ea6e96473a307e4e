/*
 * Sync query payload that collects MysteryBox entries. The list starts empty, so responders can
 * append to it without a null check.
 */
using System.Collections.Generic;

namespace Assets.Scripts.UI.Windows.MysteryBox
{
    public class SyncMysteryBox
    {
        public List<MysteryBox> boxes = new List<MysteryBox>();
    }
}
