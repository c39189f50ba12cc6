using System;
using System.Linq;
using ControlFreak2;
using SolveTec;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;
using static SolveTec.Scenes;

// The start: what Unity and a player would do. The store and the settings stay in the default
// Application.persistentDataPath, so a second run shows this run's record.
Scenes.StartLevel();
Console.WriteLine($"Loaded \"{SceneManager.GetActiveScene().name}\", state {GameManager.State}");
Host.Run(0.5f);

// Hold the stick to the right: the fish swims into the crab, which comes for it, past the
// sardine, which flees, over the pearl and into the goal.
CreatureLife crab = Object.FindObjectsOfType<CreatureLife>().First(c => !(c is PlayerLife));
CreatureAI crabAI = crab.GetComponent<CreatureAI>(), sardine = Object.FindObjectsOfType<CreatureAI>().First(c => c.name == "Sardine");
Collectable pearl = Object.FindObjectOfType<Collectable>();
Object.FindObjectOfType<TouchJoystick>().vector = Vector2.right;
CF2Input.SetMouseButton(0, true);
RunUntil(() => crab == null || crabAI.GetState() != CreatureState.Idle, 10);
Console.WriteLine($"Crab: {crabAI.GetState()}");
RunUntil(() => crab == null, 10);
Console.WriteLine($"Crab eaten: {crab == null}; score {Find<ScoreGUI>().scoreText.text}");
RunUntil(() => sardine.GetState() != CreatureState.Idle, 10);
Console.WriteLine($"Sardine: {sardine.GetState()}");
RunUntil(() => !pearl.gameObject.activeSelf, 10);
Console.WriteLine($"Pearl collected: {!pearl.gameObject.activeSelf}");
RunUntil(() => GameManager.State == GameState.LevelCompleted, 20);
CF2Input.SetMouseButton(0, false);
Console.WriteLine($"Goal reached: {GameManager.State == GameState.LevelCompleted}");

// The results sequence plays in real time while the game is paused.
HighscoreGUI results = Find<HighscoreGUI>();
RunUntil(() => Scenes.Get<bool>(results, "timeHasPlayed"), 60);

Console.WriteLine();
Console.WriteLine($"Score: {Find<ScoreGUI>().scoreText.text}");
Console.WriteLine($"Time left: {Find<TimeLeftGUI>().timeText.text}");
foreach (QuestGUI quest in Object.FindObjectsOfType<QuestGUI>(true).OrderBy(q => q.questNumber))
{
    Console.WriteLine($"Quest {quest.questNumber}: {quest.questName.text}  {quest.todoUI.text}".TrimEnd());
}
Console.WriteLine($"Results panel: {results.levelName.text}");
Console.WriteLine($"  score {results.currentScoreText.text} ({results.sumScoreText.text}), record {Row(results.recordScoreObject, results.recordScoreText)}");
Console.WriteLine($"  time {results.currentTimeText.text} ({results.sumTimeText.text}), record {Row(results.recordTimeObject, results.recordTimeText)}");
Console.WriteLine($"  stars {string.Join(" ", new[] { results.star1, results.star2, results.star3 }.Select(s => s.color == Color.yellow ? "*" : "-"))}");
Console.WriteLine($"  achievement {results.badge.achievementText.text}: {(results.badge.completedMark.activeSelf ? "done" : "not yet")}");
RecordPanel record = Find<RecordPanel>();
Console.WriteLine($"Record panel at the start: {(record.gameObject.activeSelf ? record.recordScore.text + " in " + record.recordTime.text : "hidden (no record yet)")}");
LevelProgress saved = LocalRepository.Instance.SearchFor<LevelProgress>(p => p.levelKey == Scenes.LevelKey).First();
Console.WriteLine($"Saved best: score {saved.bestScore}, time {saved.bestTime.FloatToFormattedTimeMS()}, stars {saved.stars}");
Console.WriteLine($"Data kept in {Application.persistentDataPath}");

static T Find<T>() where T : Object
{
    return Object.FindObjectsOfType<T>(true).First();
}

static string Row(GameObject row, TextMeshProUGUI text)
{
    return row.activeSelf ? text.text : "none";
}
