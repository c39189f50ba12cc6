/*
 * Plays one level from start to finish. StartLevel sets it up, the joystick is held right with the
 * mouse button down, and the test waits in turn on the crab, the sardine and level completion,
 * each with a time limit, before checking the saved progress.
 */
using System.Linq;
using ControlFreak2;
using UnityEngine;
using Xunit;
using static SolveTec.Scenes;

namespace SolveTec.Tests
{
    /// <summary>The start as the example makes it: the map, Play, and the swim to the goal.</summary>
    public class StartTests : EngineTest
    {
        [Fact]
        public void FishSwimsFromTheMapPastTheCreaturesToTheGoal()
        {
            StartLevel();
            CreatureAI crab = Creature("Crab"), sardine = Creature("Sardine");
            // A steady right input and a held mouse button drive the fish for the whole run.
            Object.FindObjectOfType<TouchJoystick>().vector = Vector2.right;
            CF2Input.SetMouseButton(0, true);

            // The second argument caps the simulated seconds; the crab should start seeking and
            // the sardine should flee from the current player.
            RunUntil(() => crab.GetState() != CreatureState.Idle, 5);
            Assert.Equal(CreatureState.Seeking, crab.GetState());
            RunUntil(() => sardine.GetState() != CreatureState.Idle, 5);
            Assert.Equal(CreatureState.Fleeing, sardine.GetState());
            Assert.Same(Player.currentPlayer, sardine.targetCreature);
            RunUntil(() => GameManager.State == GameState.LevelCompleted, 20);

            Assert.Equal(GameState.LevelCompleted, GameManager.State);
            Assert.True(crab == null); // eaten
            // The finished run is saved once under the level key, with 2 stars and a best score of
            // 127.
            LevelProgress saved = LocalRepository.Instance.SearchFor<LevelProgress>(p => p.levelKey == LevelKey).Single();
            Assert.True(saved.isCompleted);
            Assert.Equal(2, saved.stars);
            Assert.Equal(127, saved.bestScore);
            Assert.Empty(Host.Exceptions);
        }

        static CreatureAI Creature(string name)
        {
            return Object.FindObjectsOfType<CreatureAI>().Single(c => c.name == name);
        }
    }
}
