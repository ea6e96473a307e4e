/*
 * Represents one field tile. Most of its visual state is kept in Animator booleans, and several
 * setters raise an On... callback only when the value really changes. Setup runs through
 * Init(TileOption, TileSet), which shows either letter text or a random symbol sprite and then
 * applies the tile set's background sprites; AddSpecialBehaviourComponent and InitSpecialBehaviour
 * attach and set up extra special-tile components. Movement goes through a BezierTrajectory held
 * in trajectoryOrNull, and while one runs, TopBlocked changes only its field and the animator is
 * updated when the flight completes. Removal goes StartMatching, then Disappear or
 * DisappearAndDestroy, which mark the tile matched, advance the shared pairing index and play a
 * particle effect.
 */
using System;
using System.Linq;
using Assets.Scripts.Effects;
using Assets.Scripts.Gameplay.Core.Field.SpecialTiles;
using Assets.Scripts.Gameplay.Tutorial;
using Assets.Scripts.Story;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Audio;
using Assets.Scripts.Utils.Collections;
using Assets.Scripts.Utils.Timers;
using Assets.Scripts.Utils.Trajectories;
using JetBrains.Annotations;
using Spine;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace Assets.Scripts.Gameplay.Core.Field
{
    /// <summary>
    /// SelectionBase makes a scene-view click on any child select this object; the required
    /// Animator backs the state properties below, and the BoxCollider is what pointer events hit.
    /// </summary>
    [SelectionBase]
    [RequireComponent(typeof(Animator))]
    [RequireComponent(typeof(BoxCollider))]
    public class Tile : FieldObject, IPointerClickHandler
    {
        [NotNull] public GameObject view;

        [NotNull] public SpriteRenderer symbolSprite;
        [NotNull] public SpriteRenderer backgroundFace;
        [NotNull] public SpriteRenderer backgroundNape;

        [NotNull] public SpriteRenderer shadow;
        [NotNull] public SpriteRenderer overlayIcon;
        [NotNull] public SpriteRenderer overlaySprite;

        [NotNull] public TextMeshPro letterOption;
        [NotNull] public GameObject textCounter;

        [NotNull] public Animator animator;

        /// <summary>
        /// ToggleSpecialView searches this array with Array.Find, so only the first entry for a
        /// given TileType is ever used.
        /// </summary>
        [NotNull] public SpecialTileViewDesc[] specialTileDesc;

        /// <summary>
        /// A tile covers 2x2x1 cells; the edge sizes are one-cell strips along its sides: vertical
        /// edge 1 x height x 1 = 1x2x1, horizontal edge width x 1 x 1 = 2x1x1.
        /// </summary>
        public static readonly SizeInt3 tileSize = new SizeInt3(2, 2, 1);
        public static readonly SizeInt3 tileEdgeSize = new VectorInt3(1, tileSize.height, 1);
        public static readonly SizeInt3 tileHorizontalEdgeSize = new VectorInt3(tileSize.width, 1, 1);

        public override SizeInt3 Size
        {
            get { return tileSize; }
        }

        public override SizeInt3 EdgeSize
        {
            get { return tileEdgeSize; }
        }

        public override SizeInt3 HorizontalEdgeSize
        {
            get { return tileHorizontalEdgeSize; }
        }

        /// <summary>
        /// MoveToCell replaces this whole object; Disappear compares its pairingIndex against the
        /// static curPairingIndex.
        /// </summary>
        public PairingInfo pairingInfo = new PairingInfo();

        public TileOption TileOption { get; private set; }

        public int TypeId
        {
            get { return TileOption.typeId; }
        }

        public TileType TileType { get; set; }

        public TileType PredefinedTileType { get; set; }

        public TileSuitType TileSuitType { get; set; }
        public TileSet TileSet { get; private set; }

        /// <summary>
        /// Reads the settable TileSuitType property, whereas IsLetter reads the suit stored in
        /// TileOption.
        /// </summary>
        public bool IsPuzzle
        {
            get { return TileSuitType == TileSuitType.Puzzle; }
        }

        public bool IsLetter
        {
            get { return TileOption.suitType == TileSuitType.Letter; }
        }

        /// <summary>
        /// StartMatching sets this to true and Disappear sets it back to false; while it is true,
        /// Alive is false.
        /// </summary>
        public bool ScheduledForRemoving { get; set; }

        /// <summary>
        /// Set when DisappearAndDestroy schedules a delayed Destroy, so that a later call on the
        /// now matched tile does not destroy it a second time.
        /// </summary>
        public bool Destroing { get; set; }

        #region FieldItemState

        /// <summary>
        /// The properties in this region store their value in the Animator bool named in their
        /// accessors, so the animation controller reads them directly.
        /// </summary>
        public bool Appeared
        {
            get { return animator.GetBool("Appeared"); }
            set { animator.SetBool("Appeared", value); }
        }

        public bool Selected
        {
            get { return animator.GetBool("Selected"); }
            set
            {
                // The equality guard means OnSelectedStatusChanged fires only on a real change,
                // never on a repeated assignment.
                if (Selected != value)
                {
                    animator.SetBool("Selected", value);
                    if (OnSelectedStatusChanged != null)
                    {
                        OnSelectedStatusChanged(value);
                    }
                }
            }
        }

        /// <summary>
        /// Has no change guard, so OnMatchedStatusChanged fires on every assignment. Appear sets it
        /// to false and Disappear sets it to true.
        /// </summary>
        public bool Matched
        {
            get { return animator.GetBool("Matched"); }
            set
            {
                animator.SetBool("Matched", value);
                if (OnMatchedStatusChanged != null)
                {
                    OnMatchedStatusChanged(value);
                }
            }
        }

        public bool Hidden
        {
            get { return animator.GetBool("Hidden"); }
            set { animator.SetBool("Hidden", value); }
        }

        public bool TimerActive
        {
            get { return animator.GetBool("Timer"); }
            set { animator.SetBool("Timer", value); }
        }

        public bool HighlightBlocked
        {
            get { return animator.GetBool("HighlightBlocked"); }
            set { animator.SetBool("HighlightBlocked", value); }
        }

        public bool Blocked
        {
            get { return animator.GetBool("Blocked"); }
            set
            {
                if (Blocked != value)
                {
                    animator.SetBool("Blocked", value);
                    // Selection is cleared before listeners hear of the block, so
                    // OnSelectedStatusChanged (if the tile was selected) fires before
                    // OnBlockedStatusChanged.
                    Selected = false;
                    if (OnBlockedStatusChanged != null)
                    {
                        OnBlockedStatusChanged(value);
                    }
                }
            }
        }

        /// <summary>
        /// Kept in a field rather than in the animator, because MoveTo forces the animator's
        /// TopBlocked off for the whole flight and its completion callback restores the animator
        /// from this field.
        /// </summary>
        public bool TopBlocked
        {
            get { return topBlocked; }
            set
            {
                if (topBlocked != value)
                {
                    topBlocked = value;

                    // During a flight only the field changes; the completion callback applies the
                    // latest value.
                    if (trajectoryOrNull == null)
                    {
                        SetTopBlocked(value);
                    }

                    if (OnTopBlockedStatusChanged != null)
                    {
                        OnTopBlockedStatusChanged(value);
                    }
                }
            }
        }

        /// <summary>
        /// True only on layer z == 0. Init(cell) and MoveToCell recompute it.
        /// </summary>
        public bool Bottom
        {
            get { return animator.GetBool("Bottom"); }
            set
            {
                if (Bottom != value)
                {
                    animator.SetBool("Bottom", value);
                }
            }
        }

        public bool IsEffectScheduled
        {
            get { return animator.GetBool("EffectPlaying"); }
            set
            {
                if (IsEffectScheduled != value)
                {
                    animator.SetBool("EffectPlaying", value);
                    if (OnEffectStatusChanged != null)
                    {
                        OnEffectStatusChanged(value);
                    }
                }
            }
        }

        /// <summary>
        /// Plain field, not in the animator. AvailableForMatch combines it with Blocked, and
        /// StartMatching and Disappear clear it.
        /// </summary>
        public bool Locked { get; set; }

        public bool Frozen
        {
            get { return animator.GetBool("Frozen"); }
            set { animator.SetBool("Frozen", value); }
        }

        /// <summary>
        /// The setter calls SetFace, which reads TileSet, so InitBackground must have run before
        /// this is assigned.
        /// </summary>
        public bool Obstacle
        {
            get { return obstacle; }
            set
            {
                obstacle = value;
                SetFace();
            }
        }

        public bool Hint
        {
            get { return animator.GetBool("Hint"); }
            set { animator.SetBool("Hint", value); }
        }

        public void Shake()
        {
            animator.SetTrigger("Shake");
        }

        /// <summary>
        /// Created by LightningEffect with Disappear as its callback; disposed and dropped in
        /// OnDisable.
        /// </summary>
        [CanBeNull] private Timer timer;

        #endregion

        #region public Properties

        /// <summary>
        /// A tile that is on the field but already in the matching flow (ScheduledForRemoving) is
        /// not alive.
        /// </summary>
        public bool Alive
        {
            get { return IsOnField && !ScheduledForRemoving; }
        }

        public bool AvailableForMatch
        {
            get { return !Blocked && !Locked; }
        }

        #endregion

        public override string ToString()
        {
            // For non-letter suits this reads symbolSprite.sprite.name, so it needs a sprite to be
            // assigned.
            return TileOption.suitType + " " + (IsLetter ? letterOption.text : symbolSprite.sprite.name);
        }

        /// <summary>
        /// Disposes and forgets any timer started by LightningEffect when the tile is disabled.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();

            if (timer == null)
            {
                return;
            }

            timer.Dispose();
            timer = null;
        }

        #region Action handlers

        private bool topBlocked;
        private bool obstacle;

        public static int maxVizibleZ = 20;
        /// <summary>
        /// Shared by all tiles and starts at -1. Disappear advances it by one only when the
        /// disappearing tile's pairingIndex equals it: with the value 3, a tile with index 3 moves
        /// it to 4, while a tile with index 5 leaves it at 3.
        /// </summary>
        public static int curPairingIndex = -1;

        /// <summary>
        /// Forwards pointer clicks to the OnClick subscriber, if there is one.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (OnClick != null)
            {
                OnClick(this);
            }
        }

        #endregion

        #region tile helper methods

        public void ToggleView(bool enabled)
        {
            view.SetActive(enabled);
        }

        /// <summary>
        /// Neighbours share a layer, and the squared length of the 2D cell offset must not exceed
        /// the squared 2D Size. With Size 2x2 the limit is 8: offset (2,2) gives 8 and counts,
        /// offset (2,0) gives 4 and counts, offset (3,0) gives 9 and does not. A tile at the same
        /// cell also counts.
        /// </summary>
        public bool IsNeighborOf(Tile tile)
        {
            var offset = CellCoord - tile.CellCoord;

            return CellCoord.z == tile.CellCoord.z
                   && VectorInt2.Dot((VectorInt2)offset, (VectorInt2)offset) <= VectorInt2.Dot((VectorInt2)Size, (VectorInt2)Size);
        }

        #endregion

        #region public Actions

        /// <summary>
        /// Public delegate fields assigned by other code. Each invocation in this class checks for
        /// null first, and Disappear clears OnRemoved after calling it.
        /// </summary>
        public Action<bool> OnBlockedStatusChanged;
        public Action<bool> OnTopBlockedStatusChanged;
        public Action<bool> OnSelectedStatusChanged;
        public Action OnStartMatching;
        public Action<bool> OnMatchedStatusChanged;
        public Action<bool> OnEffectStatusChanged;
        public Action<Tile> OnAppeared;
        public Action<Tile> OnRemoved;
        public Action<Tile> OnShuffle;
        public Action<Tile> OnClick;

        #endregion

        #region Initialization

        /// <summary>
        /// Stores the set and applies the nape and shadow sprites, then the face sprite, which
        /// depends on the puzzle and obstacle flags.
        /// </summary>
        public void InitBackground(TileSet tileSetColllection)
        {
            TileSet = tileSetColllection;
            backgroundNape.sprite = TileSet.backgroundNape;
            shadow.sprite = TileSet.shadow;

            SetFace();
        }

        /// <summary>
        /// Precedence: the puzzle face (green) beats the obstacle face (yellow), which beats the
        /// default face.
        /// </summary>
        private void SetFace()
        {
            if (IsPuzzle)
            {
                backgroundFace.sprite = TileSet.backgroundFaceGreen;
            }
            else if (obstacle)
            {
                backgroundFace.sprite = TileSet.backgroundFaceYellow;
            }
            else
            {
                backgroundFace.sprite = TileSet.backgroundFace;
            }
        }

        public override void Init(VectorInt3 cell)
        {
            base.Init(cell);
            // Bottom can be computed only after base.Init has set CellCoord.
            Bottom = CellCoord.z == 0;
        }

        public void Init(TileOption tileOption, TileSet tileSetColllection)
        {
            // TileOption must be assigned first, because IsLetter reads it.
            TileOption = tileOption;

            if (IsLetter)
            {
                symbolSprite.gameObject.SetActive(false);
                letterOption.gameObject.SetActive(true);
                letterOption.SetText("" + tileOption.letter);
            }
            else
            {
                letterOption.gameObject.SetActive(false);
                symbolSprite.gameObject.SetActive(true);

                // A random sprite is picked on every call, so tiles with the same option can show
                // different art.
                symbolSprite.sprite = tileOption.sprites.Random();
            }

            InitBackground(tileSetColllection);
        }

        /// <summary>
        /// Plays the effect as a self-destroying overlay above the tile, then sets Appeared.
        /// </summary>
        public void Init(TileOption option, TileSet tileSetColllection, GameObject effectPrefab)
        {
            Init(option, tileSetColllection);

            PlaySpineEffect(effectPrefab, true, true);
            Appeared = true;
        }

        /// <summary>
        /// Only the type is reset; components added by AddSpecialBehaviourComponent stay on the
        /// GameObject.
        /// </summary>
        public void ResetSpecialBehaviour()
        {
            TileType = TileType.None;
        }

        /// <summary>
        /// Returns the added component for Flower, Rabbit, Freezing and TimerBonus. Hidden and
        /// Locked get their component too, but the method returns null for them, as it does for
        /// Basic, None and unknown types.
        /// </summary>
        public SpecialTileWithTimer AddSpecialBehaviourComponent(TileType tileType, ChapterModel chapterModel, int turnsCount = 0)
        {
            TileType = tileType;

            switch (TileType)
            {
                case TileType.Flower:
                    return gameObject.AddComponent<FlowerTile>();
                case TileType.Hidden:
                    gameObject.AddComponent<HiddenTile>();
                    break;
                case TileType.Locked:
                    var lockedTile = gameObject.AddComponent<LockedTile>();

                    // A positive turnsCount wins. Otherwise, with no chapter model, the given
                    // value (possibly 0) is kept, and with a model the locked-tile config supplies
                    // it. For example, 0 with a model uses the config, and 3 stays 3.
                    turnsCount = turnsCount > 0 || chapterModel == null ? turnsCount : chapterModel.lockedTileConfig.GetTurnsCount();
                    lockedTile.Init(turnsCount);
                    break;
                case TileType.Rabbit:
                    return gameObject.AddComponent<RabbitTile>();
                case TileType.Freezing:
                    return gameObject.AddComponent<FreezingTile>();
                case TileType.TimerBonus:
                    return gameObject.AddComponent<TimerBonusTile>();
                case TileType.Basic:
                case TileType.None:
                    break;
                default:
                    Debug.LogWarning("Unknown optionType tile behaviour " + TileType);
                    break;
            }

            return null;
        }

        public void InitSpecialBehaviour(ChapterModel chapterModel, TileSet tileSet)
        {
            // GetComponent returns only the first SpecialTileWithTimer on the object.
            var specialTile = GetComponent<SpecialTileWithTimer>();
            if (specialTile)
            {
                specialTile.Init(chapterModel);
            }

            // Flower tiles are re-initialised with the flower option, which replaces their option,
            // symbol and background.
            if (TileType == TileType.Flower)
            {
                Init(GameplaySettings.flowerTileOption, tileSet);
            }
        }

        public void MoveToCell(VectorInt3 cellCoord, bool blocked, bool topBlocked, bool obstacle, PairingInfo pairingInfo)
        {
            CellCoord = cellCoord;
            Bottom = CellCoord.z == 0;
            Blocked = blocked;
            TopBlocked = topBlocked;
            Obstacle = obstacle;

            // The Blocked setter clears selection only when the value changes, so this also
            // deselects a tile that was already blocked.
            if (blocked)
            {
                Selected = false;
            }

            this.pairingInfo = pairingInfo;
        }

        #endregion

        /// <summary>
        /// The counter is hidden first in every case. When enabling a type with no description, the
        /// overlays keep their previous state.
        /// </summary>
        internal void ToggleSpecialView(TileType type, bool enabled)
        {
            textCounter.SetActive(false);
            if (enabled)
            {
                var item = Array.Find(specialTileDesc, desc => desc.type == type);
                if (item != null)
                {
                    overlayIcon.gameObject.SetActive(item.overlayIcon != null);
                    overlayIcon.sprite = item.overlayIcon;
                    overlayIcon.transform.localPosition = item.overlayIconPosition;
                    overlaySprite.gameObject.SetActive(item.overlaySprite != null);
                    overlaySprite.sprite = item.overlaySprite;
                    overlaySprite.transform.localPosition = item.overlaySpritePosition;
                    textCounter.SetActive(item.showCounter);
                }
            }
            else
            {
                overlayIcon.gameObject.SetActive(false);
                overlaySprite.gameObject.SetActive(false);
                textCounter.SetActive(false);
            }
        }

        /// <summary>
        /// Clears selection and the animator's top-block look for the flight, and replaces any
        /// running trajectory. On completion it drops the trajectory, restores the animator from
        /// the topBlocked field (which may have changed mid-flight), then calls onMove.
        /// </summary>
        public void MoveTo(TimerType timerType, Vector3 mid, Vector3 destination, Vector3 targetScale, TrajectoryParameters trajectoryParameters, int startDelay,
                           [CanBeNull] Action onMove = null)
        {
            Selected = false;
            SetTopBlocked(false);

            SafeDestroyTrajectory();

            trajectoryOrNull = new BezierTrajectory(timerType,
                                                    transform,
                                                    mid,
                                                    destination,
                                                    targetScale,
                                                    trajectoryParameters,
                                                    startDelay,
                                                    () =>
                                                    {
                                                        SafeDestroyTrajectory();

                                                        SetTopBlocked(topBlocked);

                                                        if (onMove != null)
                                                        {
                                                            onMove();
                                                        }
                                                    });
        }

        private void SetTopBlocked(bool value)
        {
            animator.SetBool("TopBlocked", value);
        }

        /// <summary>
        /// Detaches the tile from its parent and moves it to the overhud sorting layer; MoveToLayer
        /// also cancels any running trajectory.
        /// </summary>
        public void MoveToSlots(RectTransform rectTransform,
                                Vector3 midShift,
                                Vector3 slotShift,
                                float slotScale,
                                TrajectoryParameters trajectoryParameters,
                                [CanBeNull] Action onMove)
        {
            Selected = false;
            transform.parent = null;

            MoveToLayer(GameplaySettings.layerOverhudName);

            // The slot rect is converted to a world-space size and shrunk by slotScale. The
            // uniform scale is the larger of the two axis ratios to the collider, so the tile
            // covers the slot on both axes. For example, a 1.6x2.0 slot and a 2x2 collider give
            // ratios 0.8 and 1.0, so the scale is 1.0.
            var rtRect = rectTransform.transform.TransformVector(rectTransform.rect.size) * slotScale;
            var colliderSize = ownCollider.size;

            var targetScale = Vector3.one * Math.Max(rtRect.x / colliderSize.x, rtRect.y / colliderSize.y);
            // Offsets the slot position by the scaled collider centre minus slotShift, so that the
            // shifted centre of the scaled tile lands on the slot.
            var destination = rectTransform.transform.position - Vector3.Scale(ownCollider.center - slotShift, targetScale);

            MoveTo(TimerType.GameGraphic, destination + midShift, destination, targetScale, trajectoryParameters, 0, onMove);
        }

        public void LightningEffect()
        {
            PlaySpineEffect(GameplaySettings.Instance.lightningEffectPrefab, true, true);
            // The delay is configured in seconds and the Timer takes milliseconds, so 0.4 becomes
            // 400.
            timer = new Timer(TimerType.UnityLogic, (int)(GameplaySettings.Instance.lightningDisappearDelay * 1000), Disappear);
        }

        public void MoveToLayer(string sortingLayer)
        {
            SafeDestroyTrajectory();

            // GetComponentsInChildren skips inactive children by default, so hidden sprites and
            // text keep their old sorting layer.
            var spriteRenderers = GetComponentsInChildren<SpriteRenderer>();

            foreach (var spriteRenderer in spriteRenderers)
            {
                spriteRenderer.sortingLayerName = sortingLayer;
            }

            // TextMeshPro text renders through a MeshRenderer, so this loop also moves the letter
            // text.
            var meshRenderers = GetComponentsInChildren<MeshRenderer>();
            {
                foreach (var meshRenderer in meshRenderers)
                {
                    meshRenderer.sortingLayerName = sortingLayer;
                }
            }
        }

        /// <summary>
        /// Restores a tile for play: it places the tile, puts it back on the tiles sorting layer,
        /// clears the matched and selected states (Matched raises its callback) and makes the tile
        /// raycastable again.
        /// </summary>
        public void Appear()
        {
            SetupWorldPosition();
            MoveToLayer(GameplaySettings.layerTilesName);

            Matched = false;
            Selected = false;

            gameObject.layer = GameplaySettings.defaultLayerID;

            if (OnAppeared != null)
            {
                OnAppeared(this);
            }
        }

        /// <summary>
        /// Parameterless overload so it can serve as the lightning timer's callback.
        /// </summary>
        public void Disappear()
        {
            Disappear(null);
        }

        public void DisappearAndDestroy()
        {
            // A tile that has already disappeared is destroyed at once, unless a delayed destroy
            // is pending. Otherwise it first plays the disappear effect and is destroyed when that
            // completes.
            if (Matched)
            {
                if (!Destroing)
                {
                    Destroy(gameObject);
                }
            }
            else
            {
                Destroing = true;

                Disappear(() =>
                {
                    Destroy(gameObject);
                });
            }
        }

        public void StartMatching()
        {
            // The ignore-raycast layer stops clicks on the tile while it flies to its slot.
            gameObject.layer = GameplaySettings.ignoreRaycastLayerID;
            HighlightBlocked = false;
            ScheduledForRemoving = true;
            Locked = false;
            Frozen = false;

            if (OnStartMatching != null)
            {
                OnStartMatching();
            }
        }

        private void Disappear(Action onDisappear)
        {
            // Used by both disappear paths. It sets Matched (so DisappearAndDestroy knows the
            // effect has played) and resets ScheduledForRemoving.
            gameObject.layer = GameplaySettings.ignoreRaycastLayerID;
            HighlightBlocked = false;
            ScheduledForRemoving = false;
            Locked = false;
            Frozen = false;
            Matched = true;

            if (curPairingIndex == pairingInfo.pairingIndex)
            {
                curPairingIndex = pairingInfo.pairingIndex + 1;
            }

            PlayUnityEffect(GameplaySettings.Instance.disappearEffectPrefab, true, onDisappear);

            if (OnRemoved != null)
            {
                OnRemoved(this);
                // Cleared after the call, so a later Disappear does not report the removal twice.
                OnRemoved = null;
            }
        }

        public SkeletonAnimation PlaySpineEffect(GameObject effectPrefab, bool selfDestroy = false, bool onTop = false)
        {
            var effect = Object.Instantiate(effectPrefab, transform);

            if (onTop)
            {
                effect.transform.localPosition = Level.tileEffectOffset;
            }

            var renderers = effect.GetComponentsInChildren<Renderer>();
            foreach (var r in renderers)
            {
                // Effects use the tiles sorting layer while the tile is on the field and the FX
                // layer otherwise.
                r.sortingLayerName = IsOnField ? GameplaySettings.layerTilesName : GameplaySettings.layerFXName;
            }

            var anim = effect.GetComponent<SkeletonAnimation>();

            if (selfDestroy)
            {
                // Reads GetCurrent(0) immediately, so the prefab's skeleton must already have an
                // entry on track 0 when it is instantiated.
                anim.state.GetCurrent(0).Complete += entry =>
                {
                    Destroy(anim.gameObject);
                };
            }

            return anim;
        }

        public ParticleEffectPlayer PlayUnityEffect(ParticleSystem effectPrefab, bool selfDestroy = false, Action onCompleted = null)
        {
            var effect = gameObject.AddComponent<ParticleEffectPlayer>();

            if (selfDestroy)
            {
                // Added after the caller's callback, so the multicast delegate runs onCompleted
                // first and then removes the player.
                onCompleted += () => { Destroy(effect); };
            }

            effect.Init(effectPrefab, transform, Level.tileUnityEffectOffset, onCompleted);

            // The player component sits on the tile's own GameObject, so this search covers every
            // renderer under the tile, not only the particle's.
            var renderers = effect.GetComponentsInChildren<Renderer>();
            foreach (var r in renderers)
            {
                r.sortingLayerName = IsOnField ? GameplaySettings.layerTilesName : GameplaySettings.layerFXName;
            }

            return effect;
        }
    }

    [Serializable]
    public struct PredefinedTileInfo
    {
        /// <summary>
        /// Snapshots a tile's pairing index, type and puzzle flag. turnsCount is the remaining
        /// turns of a LockedTile, or 0 if the tile has none.
        /// </summary>
        public PredefinedTileInfo(Tile tile)
        {
            pairingIndex = tile.pairingInfo.pairingIndex;
            tileType = tile.TileType;
            IsPuzzle = tile.IsPuzzle;
            var lockedTile = tile.GetComponent<LockedTile>();
            turnsCount = lockedTile ? lockedTile.TurnsLeft : 0;
        }

        public int pairingIndex;
        public TileType tileType;
        public bool IsPuzzle;
        public int turnsCount;
    }

    [Serializable]
    public class TileInfo
    {
        public VectorInt3 cell;
        public bool origin;
        public bool blocked;
        public bool topBlocked;
        public TileType tileType;

        public PredefinedTileInfo[] predefinedInfos;
    }

    [Serializable]
    public class PredefinedTutorialInfo
    {
        /// <summary>
        /// Requires a TutorialAnchor on the tile. tileSuitType is not set here and keeps its
        /// default value.
        /// </summary>
        public PredefinedTutorialInfo(Tile tile)
        {
            pairingIndex = tile.pairingInfo.pairingIndex;
            anchorId = tile.GetComponent<TutorialAnchor>().id;
        }

        public int pairingIndex;
        public TutorialAnchorId anchorId;
        public TileSuitType tileSuitType;
    }
}
