using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SolveTec.Tests
{
    /// <summary>
    /// Base of every test: a reset engine and an empty save, in one temporary persistentDataPath for the run.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        static readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        protected EngineTest()
        {
            Directory.CreateDirectory(dataPath);
            Reset();
            Host.SetPersistentDataPath(dataPath);
            // Each test starts unpaid and from an empty save: no settings, no saved rows.
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
            PlayerStats.RemoveAllPassiveStat();
            LocalRepository.Instance.DeleteAll<LevelProgress>();
            LocalRepository.Instance.DeleteAll<AchievementProgress>();
            LocalRepository.Instance.DeleteAll<Highscore>();
        }

        public virtual void Dispose()
        {
            Reset();
        }

        /// <summary>The engine and the plugin stand-ins' own state, as at a fresh start.</summary>
        static void Reset()
        {
            Host.Reset();
            DoozyUI.UIManager.Reset();
            ControlFreak2.CF2Input.Reset();
            AppodealAds.Unity.Api.Appodeal.Reset();
            Assets.Plugins.SmartLevelsMap.Scripts.LevelsMap.Reset();
        }

        /// <summary>Runs frames of 1/60 s for the given span.</summary>
        protected static void Run(float seconds)
        {
            Host.Run(seconds);
        }
    }
}
