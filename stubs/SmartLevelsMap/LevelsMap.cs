// Stand-in for the SmartLevelsMap plugin (level map): map levels register themselves by level key and
// editor number, load their saved progress, and become the character's level when clicked.
using System.Collections.Generic;
using System.Linq;
using SolveTec;
using UnityEngine;

namespace Assets.Plugins.SmartLevelsMap.Scripts
{
    public static class LevelsMap
    {
        /// <summary>Level key to map level; never null.</summary>
        public static Dictionary<string, MapLevel> levelKeyMap = new Dictionary<string, MapLevel>();
        /// <summary>Editor number to map level; null until a map level registers.</summary>
        public static Dictionary<int, MapLevel> editorNumberMap;
        /// <summary>The map level the character stands on.</summary>
        public static MapLevel CharacterLevel;

        /// <summary>Forgets every map level. The maps outlive scene loads (a level scene reads them after
        /// the map scene is gone), so only the test host clears them, through this.</summary>
        public static void Reset()
        {
            levelKeyMap = new Dictionary<string, MapLevel>();
            editorNumberMap = null;
            CharacterLevel = null;
        }
    }

    public class MapLevel : MonoBehaviour
    {
        public int editorNumber;
        public Level level;
        public LevelProgress levelProgress;

        void Awake()
        {
            LevelsMap.levelKeyMap[level.levelKey] = this;
            if (LevelsMap.editorNumberMap == null) LevelsMap.editorNumberMap = new Dictionary<int, MapLevel>();
            LevelsMap.editorNumberMap[editorNumber] = this;
            levelProgress = LocalRepository.Instance.SearchFor<LevelProgress>(p => p.levelKey == level.levelKey).FirstOrDefault();
        }

        public void UpdateState(LevelProgress progress, bool isLocked)
        {
            levelProgress = progress;
        }

        /// <summary>A click on the level (the host delivers it): the character moves here unless the map is locked.</summary>
        public void OnMouseUpAsButton()
        {
            if (ButtonController.mapIsLocked) return;
            LevelsMap.CharacterLevel = this;
        }
    }
}
