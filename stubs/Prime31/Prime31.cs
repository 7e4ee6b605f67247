// Stand-in for the Prime31 Play Games and Flurry plug-ins (namespace Prime31): an in-memory sign-in,
// leaderboard, achievement and saved-game service that raises the plug-in's events, a JSON helper on
// System.Text.Json, and analytics that print what they would send.
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace Prime31
{
	public enum GPGSnapshotConflictPolicy { LastKnownGood }

	public class GPGSnapshotMetadata
	{
		public double lastModifiedTimestamp;
	}

	public class GPGSnapshot
	{
		public GPGSnapshotMetadata metadata = new GPGSnapshotMetadata();
		public byte[] snapshotData;
	}

	public static class GPGManager
	{
		public static event Action<string> authenticationSucceededEvent;
		public static event Action<string> authenticationFailedEvent;
		public static event Action<string, bool> unlockAchievementSucceededEvent;
		public static event Action<string, string> unlockAchievementFailedEvent;
		public static event Action<GPGSnapshot> loadSnapshotSucceededEvent;
		public static event Action<string> loadSnapshotFailedEvent;
		public static event Action saveSnapshotSucceededEvent;
		public static event Action<string> saveSnapshotFailedEvent;

		internal static void AuthenticationSucceeded(string id) { if (authenticationSucceededEvent != null) authenticationSucceededEvent(id); }
		internal static void AuthenticationFailed(string error) { if (authenticationFailedEvent != null) authenticationFailedEvent(error); }
		internal static void UnlockAchievementSucceeded(string id, bool newly) { if (unlockAchievementSucceededEvent != null) unlockAchievementSucceededEvent(id, newly); }
		internal static void UnlockAchievementFailed(string id, string error) { if (unlockAchievementFailedEvent != null) unlockAchievementFailedEvent(id, error); }
		internal static void LoadSnapshotSucceeded(GPGSnapshot s) { if (loadSnapshotSucceededEvent != null) loadSnapshotSucceededEvent(s); }
		internal static void LoadSnapshotFailed(string error) { if (loadSnapshotFailedEvent != null) loadSnapshotFailedEvent(error); }
		internal static void SaveSnapshotSucceeded() { if (saveSnapshotSucceededEvent != null) saveSnapshotSucceededEvent(); }
		internal static void SaveSnapshotFailed(string error) { if (saveSnapshotFailedEvent != null) saveSnapshotFailedEvent(error); }
	}

	/// <summary>The sign-in service, kept in memory for this process.</summary>
	public static class PlayGameServices
	{
		/// <summary>Off unless a test sets it: then every sign-in fails.</summary>
		public static bool failSignIn;
		static bool signedIn;
		static double lastTimestamp;
		static readonly Dictionary<string, long> bestScores = new Dictionary<string, long>();
		static readonly HashSet<string> achievements = new HashSet<string>();
		static readonly Dictionary<string, GPGSnapshot> snapshots = new Dictionary<string, GPGSnapshot>();

		static void Print(string line) { Engine.output.WriteLine("[play games] " + line); }

		/// <summary>Forgets everything: signed out, no scores, achievements or snapshots.</summary>
		public static void Clear()
		{
			failSignIn = signedIn = false;
			bestScores.Clear();
			achievements.Clear();
			snapshots.Clear();
		}
		public static long BestScore(string leaderboardId) { long s; return bestScores.TryGetValue(leaderboardId, out s) ? s : 0; }
		public static bool IsUnlocked(string achievementId) { return achievements.Contains(achievementId); }

		/// <summary>
		/// Does nothing here; the plug-in turns its native debug logging on or off.
		/// </summary>
		public static void enableDebugLog(bool shouldEnable) { }
		public static void authenticate() { Print("sign in"); SignIn(); }
		public static void attemptSilentAuthentication() { Print("silent sign in"); SignIn(); }
		static void SignIn()
		{
			signedIn = !failSignIn;
			if (signedIn) GPGManager.AuthenticationSucceeded("player");
			else GPGManager.AuthenticationFailed("sign-in refused");
		}
		public static void signOut() { Print("sign out"); signedIn = false; }

		/// <summary>
		/// The score tag is ignored and only the best score per leaderboard is kept in memory; the
		/// plug-in sends each score, with its tag, to the Play Games servers.
		/// </summary>
		public static void submitScore(string leaderboardId, long score, string scoreTag)
		{
			Print("score " + score + " to " + leaderboardId);
			if (score > BestScore(leaderboardId)) bestScores[leaderboardId] = score;
		}
		public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
		{
			Print("unlock " + achievementId);
			if (!signedIn) { GPGManager.UnlockAchievementFailed(achievementId, "not signed in"); return; }
			GPGManager.UnlockAchievementSucceeded(achievementId, achievements.Add(achievementId));
		}

		/// <summary>
		/// The description and the conflict policy are ignored here; the plug-in hands them to the
		/// Play Games saved-games service, which uses the policy to settle conflicting saves.
		/// </summary>
		public static void saveSnapshot(string snapshotName, bool createIfMissing, byte[] data, string description, GPGSnapshotConflictPolicy policy)
		{
			Print("save snapshot " + snapshotName);
			if (!signedIn || (!createIfMissing && !snapshots.ContainsKey(snapshotName))) { GPGManager.SaveSnapshotFailed("cannot save " + snapshotName); return; }
			lastTimestamp = Math.Max(lastTimestamp + 1, (DateTime.UtcNow - DateTime.UnixEpoch).TotalMilliseconds);
			GPGSnapshot snapshot = new GPGSnapshot { snapshotData = (byte[])data.Clone() };
			snapshot.metadata.lastModifiedTimestamp = lastTimestamp;
			snapshots[snapshotName] = snapshot;
			GPGManager.SaveSnapshotSucceeded();
		}
		public static void loadSnapshot(string snapshotName)
		{
			Print("load snapshot " + snapshotName);
			GPGSnapshot snapshot;
			if (signedIn && snapshots.TryGetValue(snapshotName, out snapshot)) GPGManager.LoadSnapshotSucceeded(snapshot);
			else GPGManager.LoadSnapshotFailed("no snapshot " + snapshotName);
		}
		public static void deleteSnapshot(string snapshotName) { Print("delete snapshot " + snapshotName); snapshots.Remove(snapshotName); }

		/// <summary>
		/// These print a line instead of opening the native screens the plug-in shows.
		/// </summary>
		public static void showLeaderboard(string leaderboardId) { Print("leaderboard " + leaderboardId + ": best " + BestScore(leaderboardId)); }
		public static void showAchievements() { Print("achievements: " + string.Join(", ", achievements)); }
		public static void showShareDialog(string prefillText, string urlToShare) { Print("share \"" + prefillText + "\" " + urlToShare); }
	}

	public static class JsonExtensions
	{
		public static string toJson(this object obj) { return JsonSerializer.Serialize(obj); }

		/// <summary>Numbers come back as long or double, strings as strings.</summary>
		public static Dictionary<string, object> dictionaryFromJson(this string json)
		{
			Dictionary<string, object> result = new Dictionary<string, object>();
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				foreach (JsonProperty p in doc.RootElement.EnumerateObject())
				{
					JsonElement v = p.Value;
					long l;
					if (v.ValueKind == JsonValueKind.Number) result[p.Name] = v.TryGetInt64(out l) ? (object)l : v.GetDouble();
					else if (v.ValueKind == JsonValueKind.String) result[p.Name] = v.GetString();
					else if (v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False) result[p.Name] = v.GetBoolean();
					else result[p.Name] = v.GetRawText();
				}
			}
			return result;
		}
	}

	public static class Utils
	{
		public static void logObject(object obj) { Engine.output.WriteLine("[log] " + JsonSerializer.Serialize(obj, new JsonSerializerOptions { IncludeFields = true })); }
	}

	/// <summary>Analytics that print the session and the events instead of sending them.</summary>
	public static class FlurryAnalytics
	{
		public static void startSession(string apiKey) { Engine.output.WriteLine("[flurry] session " + apiKey); }
		public static void logEvent(string eventName) { Engine.output.WriteLine("[flurry] " + eventName); }
		public static void logEvent(string eventName, Dictionary<string, string> parameters)
		{
			List<string> pairs = new List<string>();
			foreach (KeyValuePair<string, string> p in parameters) pairs.Add(p.Key + "=" + p.Value);
			Engine.output.WriteLine("[flurry] " + eventName + " " + string.Join(" ", pairs));
		}
	}
}
