// Stand-in for the Unity matchmaking service: matches are files in the folder named by the
// environment variable MATCH_DIR (default: checkers-matches in the temp folder, made when
// needed); a named folder that does not exist answers failure. Answers come on the next frame.
// Not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine.Networking.Match
{
	public class MatchInfo
	{
		public int port;
		public ulong networkId, nodeId;
	}

	public class MatchInfoSnapshot
	{
		public string name;
		public int currentSize;
		public ulong networkId;
	}

	public class NetworkMatch : Behaviour
	{
		public delegate void DataResponseDelegate<T>(bool success, string extendedInfo, T responseData);
		public delegate void BasicResponseDelegate(bool success, string extendedInfo);

		static string Folder()
		{
			string named = Environment.GetEnvironmentVariable("MATCH_DIR");
			if (named != null) return Directory.Exists(named) ? named : null;
			return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "checkers-matches")).FullName;
		}

		static string FileOf(ulong networkId) { return Path.Combine(Folder() ?? "", networkId + ".match"); }

		// A match file's lines: name, size, host port, listed (1/0), players in it, the host's process.
		static string[] Read(ulong networkId)
		{
			return Folder() != null && File.Exists(FileOf(networkId)) ? File.ReadAllLines(FileOf(networkId)) : null;
		}

		/// <summary>A match whose host has stopped is gone from the service, as when its host drops out.</summary>
		static bool HostRuns(string processId)
		{
			try { return !System.Diagnostics.Process.GetProcessById(int.Parse(processId)).HasExited; }
			catch (ArgumentException) { return false; }
		}

		static void Answer(Action answer) { StandIn.nextFrame.Add(answer); }

		public void CreateMatch(string matchName, uint matchSize, bool matchAdvertise, string matchPassword, string publicClientAddress,
			string privateClientAddress, int eloScoreForMatch, int requestDomain, DataResponseDelegate<MatchInfo> callback)
		{
			if (Folder() == null)
			{
				Answer(() => callback(false, "no matchmaker", null));
				return;
			}
			MatchInfo info = new MatchInfo { port = NetworkServer.Listen(), networkId = (ulong)new System.Random().NextInt64(1, long.MaxValue), nodeId = 1 };
			File.WriteAllLines(FileOf(info.networkId), new[] { matchName, matchSize.ToString(), info.port.ToString(), matchAdvertise ? "1" : "0", "1", Environment.ProcessId.ToString() });
			Answer(() => callback(true, "", info));
		}

		public void ListMatches(int startPageNumber, int resultPageSize, string matchNameFilter, bool filterOutPrivateMatchesFromResults,
			int eloScoreTarget, int requestDomain, DataResponseDelegate<List<MatchInfoSnapshot>> callback)
		{
			string folder = Folder();
			if (folder == null)
			{
				Answer(() => callback(false, "no matchmaker", null));
				return;
			}
			List<MatchInfoSnapshot> matches = Directory.GetFiles(folder, "*.match")
				.Select(f => (id: ulong.Parse(Path.GetFileNameWithoutExtension(f)), lines: File.ReadAllLines(f)))
				.Where(m => m.lines.Length == 6 && m.lines[3] == "1" && m.lines[0].Contains(matchNameFilter) && HostRuns(m.lines[5]))
				.Select(m => new MatchInfoSnapshot { name = m.lines[0], currentSize = int.Parse(m.lines[4]), networkId = m.id })
				.Skip(startPageNumber * resultPageSize).Take(resultPageSize).ToList();
			Answer(() => callback(true, "", matches));
		}

		/// <summary>
		/// This stub ignores the password, so any join to a match with room succeeds; Unity's
		/// service refuses one whose password does not match.
		/// </summary>
		public void JoinMatch(ulong netId, string matchPassword, string publicClientAddress, string privateClientAddress,
			int eloScoreForClient, int requestDomain, DataResponseDelegate<MatchInfo> callback)
		{
			string[] match = Read(netId);
			if (match == null || int.Parse(match[4]) >= int.Parse(match[1]))
			{
				Answer(() => callback(false, "no such match", null));
				return;
			}
			match[4] = (int.Parse(match[4]) + 1).ToString();
			File.WriteAllLines(FileOf(netId), match);
			MatchInfo info = new MatchInfo { port = int.Parse(match[2]), networkId = netId, nodeId = ulong.Parse(match[4]) };
			Answer(() => callback(true, "", info));
		}

		public void SetMatchAttributes(ulong networkId, bool isListed, int requestDomain, BasicResponseDelegate callback)
		{
			string[] match = Read(networkId);
			if (match != null)
			{
				match[3] = isListed ? "1" : "0";
				File.WriteAllLines(FileOf(networkId), match);
			}
			Answer(() => callback(match != null, ""));
		}

		/// <summary>
		/// Here the drop only answers success and the player count in the match file stays as it
		/// was; Unity's service removes that node from the match.
		/// </summary>
		public void DropConnection(ulong netId, ulong dropNodeId, int requestDomain, BasicResponseDelegate callback)
		{
			Answer(() => callback(true, ""));
		}

		public void DestroyMatch(ulong netId, int requestDomain, BasicResponseDelegate callback)
		{
			string[] match = Read(netId);
			if (match != null) File.Delete(FileOf(netId));
			Answer(() => callback(match != null, ""));
		}
	}
}
