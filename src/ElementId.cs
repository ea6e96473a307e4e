/*
 * Identifies a story element by case, chapter, index and story-point type, each packed into one
 * byte of a serialized int as the summary shows. Each property reads or writes its own byte of
 * that int. Equality, hashing and ordering treat chapter begin and end points specially: the index
 * byte is ignored for them, so two such ids with the same case, chapter and story point compare
 * equal and hash alike. Ordering goes by case, then chapter, then index, then the story-point
 * byte. ToLevelIdString gets the element's position within its case from a synchronous event
 * broadcast.
 */
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Utils;
using UnityEngine;
using Assets.Scripts.Utils.Enums;
using System;

namespace Assets.Scripts
{
    /// <summary>
    /// CaseId(8-bit), ChapterId(8-bit), Index(8-bit), StoryPointType(8-bit)
    /// Id encoded = <CaseId><ChapterId><Index><StoryPointType>
    /// </summary>
    [System.Serializable]
    public struct ElementId
    {
        [SerializeField]
        private int id;

        /// <summary>
        /// storyPoint defaults to None, so an id built without it carries None in the low byte.
        /// </summary>
        public ElementId(CaseId caseId, byte chapterId, byte index, StoryPointType storyPoint = StoryPointType.None)
        {
            id = BitUtils.PackBytesToInt((byte)caseId, chapterId, index, (byte)storyPoint);
        }

        public CaseId CaseId
        {
            get
            {
                return ToCaseId(BitUtils.GetByte(id, 3));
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
        public StoryPointType StoryPoint
        {
            get
            {
                // The byte is cast straight to the enum with no range mapping, unlike CaseId.
                return (StoryPointType)BitUtils.GetByte(id, 0);
            }

            set
            {
                id = BitUtils.SetByte(id, 0, (byte)value);
            }
        }

        public override string ToString()
        {
            // Adding one to CaseId, ChapterId and Index makes every part except the story point
            // print one-based. For example, case value 0, chapter 2, index 0 and None print as
            // 1-3-1-None.
            return string.Format("{0:D}-{1:D}-{2:D}-{3}", CaseId + 1, ChapterId + 1, Index + 1, StoryPoint);
        }

        private static CaseId ToCaseId(byte caseIndex)
        {
            return EnumUtils.GetValue(caseIndex, CaseId.None);
        }

        /// <summary>
        /// Broadcasts SyncLevelIndexInCase and reads levelIndexInCase back from the query object.
        /// That index is zero-based, so one is added for display. With leading zeros, index 6 in a
        /// case prints as the case name followed by -007.
        /// </summary>
        public string ToLevelIdString(bool addLeadingZerosForLevelIndex = false)
        {
            SyncLevelIndexInCase sync = EventManager.SyncBroadcast(new SyncLevelIndexInCase(this));

            int levelIndex = sync.levelIndexInCase;

            string format = addLeadingZerosForLevelIndex ? "{0}-{1:D3}" : "{0}-{1:D}";
            return string.Format(format, CaseId, levelIndex + 1);
        }

        public override bool Equals(object other)
        {
            if (!(other is ElementId))
            {
                return false;
            }

            return this == (ElementId)other;
        }

        public override int GetHashCode()
        {
            // The index byte is zeroed for chapter begin and end points so the hash agrees with
            // the looser equality below. Without it, two ids that compare equal could hash
            // differently.
            return (IsChapterBeginEndPoint(this) ? BitUtils.SetByte(id, 1, 0) : id).GetHashCode();
        }

        public static bool IsChapterBeginEndPoint(ElementId id)
        {
            return (id.StoryPoint == StoryPointType.ChapterBegin || id.StoryPoint == StoryPointType.ChapterEnd);
        }

        public static bool operator ==(ElementId lhs, ElementId rhs)
        {
            // If either side is a chapter begin or end point, the index is skipped. Comparing such
            // a point with an ordinary point still fails, because their story-point bytes differ.
            if(ElementId.IsChapterBeginEndPoint(lhs) || ElementId.IsChapterBeginEndPoint(rhs))
            {
                return lhs.CaseId == rhs.CaseId && lhs.ChapterId == rhs.ChapterId && lhs.StoryPoint == rhs.StoryPoint;
            }
            else
            {
                return lhs.id == rhs.id;
            }
        }

        public static bool operator !=(ElementId lhs, ElementId rhs)
        {
            if (ElementId.IsChapterBeginEndPoint(lhs) || ElementId.IsChapterBeginEndPoint(rhs))
            {
                // Mirrors the == rule exactly, so != is always its negation.
                return lhs.CaseId != rhs.CaseId || lhs.ChapterId != rhs.ChapterId || lhs.StoryPoint != rhs.StoryPoint;
            }
            else
            {
                return lhs.id != rhs.id;
            }
        }

        public static bool operator <=(ElementId lhs, ElementId rhs)
        {
            // Built from == and <, so the chapter begin and end rule carries over here.
            return lhs == rhs || lhs < rhs;
        }
        public static bool operator >=(ElementId lhs, ElementId rhs)
        {
            return lhs == rhs || lhs > rhs;
        }

        public static bool operator <(ElementId lhs, ElementId rhs)
        {
            if (lhs.CaseId != rhs.CaseId)
            {
                return (byte)lhs.CaseId < (byte)rhs.CaseId;
            }

            if (lhs.ChapterId != rhs.ChapterId)
            {
                return lhs.ChapterId < rhs.ChapterId;
            }

            // When a begin or end point is involved, the index is skipped and only the story-point
            // byte decides. Within one chapter, the order of those points against ordinary points
            // therefore follows the StoryPointType byte values.
            if (ElementId.IsChapterBeginEndPoint(lhs) || ElementId.IsChapterBeginEndPoint(rhs))
            {
                return (byte)lhs.StoryPoint < (byte)rhs.StoryPoint;
            }
            else
            {
                if (lhs.Index != rhs.Index)
                {
                    return lhs.Index < rhs.Index;
                }
                // With equal indexes, the story-point byte breaks the tie.
                return (byte)lhs.StoryPoint < (byte)rhs.StoryPoint;
            }
        }
        public static bool operator >(ElementId lhs, ElementId rhs)
        {
            return rhs < lhs;
        }
    }
}
