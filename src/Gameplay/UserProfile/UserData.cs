/*
 * Stores a player's saved progress: tutorial step, life timer time, selected tile set, stats per
 * case, chapter and level, and a queue of delayed consumable transactions. Every change goes
 * through a setter or method that calls MarkDirty; callers check IsDirty and call ResetDirty. Case
 * stats sit in an array indexed by the CaseId cast to byte, and chapter stats sit in an array
 * inside each case; both grow when first accessed. The star-count queries check bounds for the
 * case, and return 0 instead of growing the array.
 */
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Diagnostics;
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Debug = Assets.Scripts.Utils.Diagnostics.LogUtils;

namespace Assets.Scripts.Gameplay.UserProfile
{
/// <summary>
/// Stats for one level attempt record; the constructor always starts mysteryBoxReceived as false.
/// </summary>
[Serializable]
public struct LevelStats
{
    public int     score;
    public int     tileBonus;
    public int     timeBonus;
    public int     stars;
    public int     timeSpendSec;
    public int     attemptsCount;
    public bool    mysteryBoxReceived;

    public LevelStats(int score, int tileBonus, int timeBonus, int stars, int timeSpendSec, int attemptsCount)
    {
        this.score = score;
        this.tileBonus = tileBonus;
        this.timeBonus = timeBonus;
        this.stars = stars;
        this.timeSpendSec = timeSpendSec;
        this.attemptsCount = attemptsCount;
        mysteryBoxReceived = false;
    }
	
    /// <summary>
    /// All-zero value that GetLevelStats returns when the chapter index is past the stored
    /// chapters.
    /// </summary>
    public static readonly LevelStats Empty = new LevelStats(0, 0, 0, 0, 0, 0);
}

/// <summary>
/// RemoveDelayedTransaction finds entries by reason and location only; type and count play no part
/// in matching.
/// </summary>
[Serializable]
public class DelayedTransaction
{
    public readonly ConsumableType type;
    public readonly int count;
    public readonly PlayerDataUpdateReason reason;
    public readonly PlayerDataUpdateLocation location;

    public DelayedTransaction(ConsumableType type, int count, PlayerDataUpdateReason reason, PlayerDataUpdateLocation location)
    {
        this.type = type;
        this.count = count;
        this.reason = reason;
        this.location = location;
    }
}

[Serializable]
public class UserData
{
    private int currentTutorialStep;
    private CaseStats[] caseStats = new CaseStats[0];
    private long lifeTimerSavedTime;
    private ConsumableType currentTileSetType = ConsumableType.TileSet01;
    private List<DelayedTransaction> delayedTransactions
        = new List<DelayedTransaction>();

    /// <summary>
    /// Starts true so a newly created instance counts as not yet saved.
    /// </summary>
    private bool dirty = true;

    /// <summary>
    /// These setters call MarkDirty only when the value really changes; assigning the same value
    /// leaves the flag as it is.
    /// </summary>
    public int CurrentTutorialStep {
        set {
            if (currentTutorialStep != value) {
                currentTutorialStep = value;
                MarkDirty();
            }
        }
        get {
            return currentTutorialStep;
        }
    }
    public long LifeTimerSavedTime
    {
        set {
            if (lifeTimerSavedTime !=  value) {
                lifeTimerSavedTime = value;
                MarkDirty();
            }
        }
        get { return lifeTimerSavedTime; }
    }

    public ConsumableType CurrentTileSetType
    {
        set {
            if (currentTileSetType != value) {
                currentTileSetType = value;
                MarkDirty();
            }
        }
        get { return currentTileSetType; }
    }

    /// <summary>
    /// Compares references, so changing the contents of the same array through this getter does not
    /// set the dirty flag.
    /// </summary>
    public CaseStats[] CaseStats {
        get {
            return caseStats;
        }
        set {
            if (caseStats != value) {
                caseStats = value;
                MarkDirty();
            }
        }
    }

    public List<DelayedTransaction> DelayedTransactions {
        get {
            return delayedTransactions;
        }
        set {
            if (delayedTransactions != value) {
                delayedTransactions = value;
                MarkDirty();
            }
        }
    }

    public bool IsDirty() {
        return dirty;
    }
    /// <summary>
    /// Clears the flag and returns the value just assigned, which is always false.
    /// </summary>
    public bool ResetDirty() {
        return dirty = false;
    }

    private void MarkDirty() {
        dirty = true;
    }

    /// <summary>
    /// Grows the array just enough for this id, then creates the entry. For example, id 3 with
    /// length 2 resizes to 4 and fills slot 3, while slot 2 stays null.
    /// </summary>
    public CaseStats GetCaseStats(CaseId id) {
        byte index = (byte)id;
        if (caseStats.Length <= index) {
            Array.Resize(ref caseStats, index + 1);
            MarkDirty();
        }
        if (caseStats[index] == null) {
            caseStats[index] = new CaseStats();
            MarkDirty();
        }
        return caseStats[index];
    }

    /// <summary>
    /// Read-only: returns 0 for a case that has no entry instead of creating one.
    /// </summary>
    public int GetCaseEarnedStars(CaseId id) {
        byte index = (byte)id;
        if (caseStats.Length > index && null != caseStats[index])
            return caseStats[index].GetStars();
        
        return 0;
    }

    /// <summary>
    /// Unlike cases, this fills every null slot up to chapterIndex. For example, index 2 on an
    /// empty array creates three ChapterStats.
    /// </summary>
    private ChapterStats GetChapterStats (CaseStats caseStats, int chapterIndex) {
        if (caseStats.chapterStats.Length <= chapterIndex) {
            System.Array.Resize (ref caseStats.chapterStats, chapterIndex + 1);
            MarkDirty();
        }
        for (int i = 0; i <= chapterIndex; i++) {
            if (caseStats.chapterStats [i] == null) {
                caseStats.chapterStats [i] = new ChapterStats ();
                MarkDirty();
            }
        }
        return caseStats.chapterStats [chapterIndex];
    }

    public ChapterStats GetChapterStats(CaseId caseId, byte chapterId) {
        return GetChapterStats(GetCaseStats(caseId), chapterId);
    }
    /// <summary>
    /// Only the case is checked; a missing chapter is created by GetChapterStats, which can set the
    /// dirty flag during this read.
    /// </summary>
    public int GetChapterEarnedStars(CaseId id, byte chapterId) {
        byte index = (byte)id;
        if (caseStats.Length > index && null != caseStats[index])
            return GetChapterStats(caseStats[index], chapterId).GetStars();
        
        return 0;
    }

    /// <summary>
    /// Creates the case and chapter entries when needed before storing the stats.
    /// </summary>
    public void UpdateLevelStats(ElementId levelId, LevelStats stats) {
        GetChapterStats(levelId.CaseId, levelId.ChapterId).UpdateLevelStats(levelId.Index, stats);
        MarkDirty();
    }

    public void SetMysteryBoxOpened(ElementId levelId) {
        GetChapterStats(levelId.CaseId, levelId.ChapterId).SetMysteryBoxOpened(levelId.Index);
        MarkDirty();
    }

    /// <summary>
    /// Creates the case entry if needed but never the chapter; a chapter past the array end returns
    /// LevelStats.Empty.
    /// </summary>
    public LevelStats GetLevelStats(ElementId levelId) {
        CaseStats cs = GetCaseStats(levelId.CaseId);
        if (cs.chapterStats.Length > levelId.ChapterId) {
            return cs.chapterStats[levelId.ChapterId].GetLevelStats(levelId.Index);
        }
        return LevelStats.Empty;
    }

    /// <summary>
    /// Returns 0 when the case has no entry; otherwise the case stats answer.
    /// </summary>
    public int MaxAvaialbleLevel(ElementId levelId) {
        if (caseStats.Length > (byte) levelId.CaseId && null != caseStats[(byte)levelId.CaseId]) {
            return caseStats[(byte)levelId.CaseId].MaxAvaialbleLevel(levelId);
        }
        return 0;
    }

    /// <summary>
    /// A point earlier than the chapter's current story point counts as shown; for the current
    /// point itself, the shown flag decides.
    /// </summary>
    public bool IsStoryPointShown(ElementId storyPointId) {
        StoryLineState state = GetChapterStats(storyPointId.CaseId, storyPointId.ChapterId).storyLineState;
        return state.storyPoint > storyPointId ||
               (state.storyPoint == storyPointId && state.shown);
    }

    /// <summary>
    /// Accepts only the same or a later story point, unless the repeat-story-points cheat is
    /// active; each accepted change is broadcast as EvStoryLinePromoted.
    /// </summary>
    public void ChangeStoryLineState(CaseId caseId, byte chapterId, StoryLineState state) {
        var chapterStats = GetChapterStats(caseId, chapterId);
        
        if (chapterStats.storyLineState.storyPoint <= state.storyPoint 
            || EventManager.SyncBroadcast(new SyncCheatState(CheatId.CheatRepeatStoryPoints)).active)
        {
            chapterStats.storyLineState = state;
            Debug.LogInfo($"ChangeStoryLineState {state}");
            EventManager.Broadcast(new EvStoryLinePromoted(state));
            MarkDirty();
        }
    }
    
    /// <summary>
    /// Creates the list again if it is null before adding.
    /// </summary>
    public void AddDelayedTransaction(ConsumableType type, int count, PlayerDataUpdateReason reason, PlayerDataUpdateLocation location) {
        if (null == delayedTransactions)
            delayedTransactions = new List<DelayedTransaction>();
        
        delayedTransactions.Add(new DelayedTransaction(type, count, reason, location));
        MarkDirty();
    }
    
    /// <summary>
    /// Removes only the first entry matching both reason and location; duplicates need repeated
    /// calls.
    /// </summary>
    public void RemoveDelayedTransaction(PlayerDataUpdateReason reason, PlayerDataUpdateLocation location) {
        if (null != delayedTransactions) {
            var transaction = delayedTransactions.FirstOrDefault(t => t.reason == reason && t.location == location);
            if (null != transaction) {
                delayedTransactions.Remove(transaction);
                MarkDirty();
            }
        }
    }

    /// <summary>
    /// Marks the data dirty even if the list was already empty.
    /// </summary>
    public void ClearDelayedTransaction()
    {
        delayedTransactions.Clear();
        MarkDirty();
    }
}
}
