/*
 * Packs a case, a chapter and a dialog index into one serialized int, so a dialog reference is
 * stored, compared and hashed as a single value. The constructor packs the three bytes through
 * BitUtils. Each property reads or rewrites a single byte position of that int, so a setter leaves
 * the other fields unchanged. Equality and hashing compare only the raw int.
 */
using UnityEngine;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Enums;

namespace Assets.Scripts
{
    [System.Serializable]
    public struct DialogId
    {
        [SerializeField]
        private int id;

        public DialogId(byte caseId, byte chapterId, byte index)
        {
            id = BitUtils.PackBytesToInt(caseId, chapterId, index);
        }

        public CaseId CaseId
        {
            get
            {
                // Byte 3 holds the case. It is converted through EnumUtils.GetValue with
                // CaseId.None passed as the default.
                byte caseIndex = BitUtils.GetByte(id, 3);
                return EnumUtils.GetValue(caseIndex, CaseId.None);
            }
            set
            {
                id = BitUtils.SetByte(id, 3, (byte)value);
            }
        }

        public byte ChapterId
        {
            get
            {
                return BitUtils.GetByte(id, 2);
            }
            set
            {
                id = BitUtils.SetByte(id, 2, value);
            }
        }

        public byte Index
        {
            get
            {
                return BitUtils.GetByte(id, 1);
            }
            set
            {
                id = BitUtils.SetByte(id, 1, value);
            }
        }

        public override bool Equals(object other)
        {
            if (!(other is DialogId))
            {
                return false;
            }

            return this == (DialogId)other;
        }

        public override int GetHashCode()
        {
            return id.GetHashCode();
        }

        public static bool operator ==(DialogId lhs, DialogId rhs)
        {
            return lhs.id == rhs.id;
        }

        public static bool operator !=(DialogId lhs, DialogId rhs)
        {
            return lhs.id != rhs.id;
        }

        public override string ToString()
        {
            // The chapter prints one-based and the index prints as stored, so chapter byte 0 with
            // index 4 prints as the case name followed by -1-4.
            return string.Format("{0}-{1:D}-{2:D}", System.Enum.GetName(typeof(CaseId), CaseId), ChapterId + 1, Index);
        }
    }
}
