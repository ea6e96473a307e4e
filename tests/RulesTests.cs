/*
 * Tests game rules directly, without playing a level: tutorial condition expressions built from
 * tagged conditions, the ordering and equality of ElementId, and which Grid tiles are free to
 * take. The assembly attribute turns off parallel tests, because tests share static state such as
 * EventManager and the engine loop.
 */
using Assets.Scripts;
using Assets.Scripts.Gameplay.ActivationPrerequisites;
using Assets.Scripts.Gameplay.Core;
using Assets.Scripts.Gameplay.Score;
using Assets.Scripts.Gameplay.Core.Field;
using Assets.Scripts.Utils.Collections;
using Assets.Scripts.Gameplay.Location.Pin;
using Assets.Scripts.Gameplay.Tutorial;
using Assets.Scripts.Gameplay.UserProfile;
using Assets.Scripts.Utils;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class RulesTests
    {
        [Fact]
        public void TutorialExpressionFollowsItsEventsWithPrecedenceAndBrackets()
        {
            // Clears listeners left by earlier tests, so only the expressions below hear the
            // broadcasts.
            EventManager.CleanUp();
            var conditions = new[]
            {
                new ConditionDesc { conditionTag = "A", type = ConditionType.EventTrigger, eventId = EventTriggerId.ScreenTap },
                new ConditionDesc { conditionTag = "B", type = ConditionType.EventTrigger, eventId = EventTriggerId.PinTouch },
                new ConditionDesc { conditionTag = "C", type = ConditionType.EventTrigger, eventId = EventTriggerId.TileMatchingStarted },
                new ConditionDesc { conditionTag = "D", type = ConditionType.EventTrigger, eventId = EventTriggerId.ComboIncreased },
                new ConditionDesc { conditionTag = "E", type = ConditionType.ConsumableSpent, consumableType = ConsumableType.Shuffle }
            };
            var changes = 0;
            // True while A has happened and B has not; the callback counts each change of the
            // result.
            var condition = ConditionController.CreateExpression("A & !B", conditions, () => changes++);
            // Checks precedence: & binds tighter than |, so A alone makes it true.
            var precedence = ConditionController.CreateExpression("A | B & C", conditions, () => { });
            var brackets = ConditionController.CreateExpression("!(B | D) & C", conditions, () => { });
            var spentChanges = 0;
            var spent = ConditionController.CreateExpression("E", conditions, () => spentChanges++);

            Assert.False(condition.Completed);
            EventManager.Broadcast(new EvScreenTap());
            // A screen tap completes A and B has not happened yet, so "A & !B" holds.
            Assert.True(condition.Completed);
            Assert.True(precedence.Completed);   // A | (B & C)
            // Brackets still need C, which has not happened.
            Assert.False(brackets.Completed);
            EventManager.Broadcast(new EvTileMatchingStarted());
            Assert.True(brackets.Completed);
            EventManager.Broadcast(new EvComboIncreased());
            Assert.False(brackets.Completed);    // not (!B | D & C)
            EventManager.Broadcast(new EvPinTouched());
            // A pin touch completes B, so "A & !B" turns false.
            Assert.False(condition.Completed);
            // The result changed at least twice, from false to true and back.
            Assert.True(changes >= 2);
            // A spent Shuffle completes the consumable condition E.
            EventManager.Broadcast(new EvConsumableSpent(ConsumableType.Shuffle, 1, PlayerDataUpdateReason.ItemUsed, PlayerDataUpdateLocation.InLevel));
            Assert.True(spent.Completed);
            Assert.Equal(1, spentChanges);   // the listener hears it
            // Disposing each expression removes its listeners, so later tests do not trigger them.
            condition.Dispose();
            precedence.Dispose();
            brackets.Dispose();
            spent.Dispose();
        }

        [Fact]
        public void ElementIdOrdersLevelsAndStoryPoints()
        {
            var level = new ElementId(CaseId.MOE, 1, 7);
            var pointA = new ElementId(CaseId.MOE, 1, 7, StoryPointType.A);
            var pointD = new ElementId(CaseId.MOE, 1, 7, StoryPointType.D);
            var begin = new ElementId(CaseId.MOE, 1, 200, StoryPointType.ChapterBegin);
            var end = new ElementId(CaseId.MOE, 1, 0, StoryPointType.ChapterEnd);
            // A level sorts before the story points of the same level.
            Assert.True(level < pointA);
            Assert.True(pointA < pointD);
            // ChapterBegin sorts before point A even with level number 200.
            Assert.True(begin < pointA);
            // ChapterEnd sorts after point D even with level number 0.
            Assert.True(pointD < end);
            // ChapterBegin ids are equal whatever their level number, and they hash alike, as the
            // set lookup below shows.
            Assert.True(begin == new ElementId(CaseId.MOE, 1, 0, StoryPointType.ChapterBegin));
            Assert.Contains(begin, new System.Collections.Generic.HashSet<ElementId> { new ElementId(CaseId.MOE, 1, 0, StoryPointType.ChapterBegin) });
            // Case comes first: WDM chapter 2 sorts before MOE chapter 1.
            Assert.True(new ElementId(CaseId.WDM, 2, 9) < level);
        }

        [Fact]
        public void GridFreesATileOnlyWithNothingOnTopAndASideOpen()
        {
            UnityEngine.EngineLoop.Reset();
            // Tiles are placed at x 1, 3 and 5, and the test treats them as side by side in one
            // row.
            var grid = new Grid(new SizeInt3(3, 2, 2), Tile.tileSize);
            Tile Place(int x, int y, int z)
            {
                var tile = new UnityEngine.GameObject("Tile").AddComponent<Tile>();
                tile.CellCoord = new VectorInt3(x, y, z);
                grid.AddToCells(tile);
                return tile;
            }
            var left = Place(1, 0, 0);
            var middle = Place(3, 0, 0);
            var right = Place(5, 0, 0);
            var lonely = Place(1, 2, 0);
            var top = Place(5, 2, 1);

            Assert.True(grid.CanGetTile(left));
            // The middle tile has tiles on both sides, so it cannot be taken.
            Assert.False(grid.CanGetTile(middle));
            Assert.True(grid.CanGetTile(right));
            Assert.True(grid.CanGetTile(lonely));
            // The tile on layer 1 sits at a different y from the tile on its right, so both stay
            // free.
            Assert.True(grid.CanGetTile(top));

            grid.RemoveFromCells(left);
            // With left removed, the middle tile has an open side and becomes free.
            Assert.True(grid.CanGetTile(middle));
            var onMiddle = Place(3, 0, 1);
            // A tile placed on top blocks the middle tile again even with a side open.
            Assert.False(grid.CanGetTile(middle));
            Assert.True(grid.CanGetTile(onMiddle));
        }
    }
}
