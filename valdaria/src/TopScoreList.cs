using System.Collections.Generic;
using System.IO;
using velralix;

namespace valdaria
{
	public class TopScoreEntry
	{
		public string Gamertag { get; private set; }
		public int Score { get; private set; }
		public int Level { get; private set; }
		/// <summary>
		/// Rank from 1, set when a page holding this entry was last filled.
		/// </summary>
		public int RankAtLastPageFill { get; internal set; }

		public TopScoreEntry(string gamertag, int score, int level)
		{
			Gamertag = gamertag;
			Score = score;
			Level = level;
		}
	}

	/// <summary>
	/// The local leaderboards: several lists, each kept best score first, holding at most one
	/// entry per gamertag, its best.
	/// </summary>
	public class TopScoreListContainer : IOnlineSyncTarget
	{
		List<TopScoreEntry>[] _lists;
		int _max_entries;

		public TopScoreListContainer(int listCount, int maxEntries)
		{
			_max_entries = maxEntries;
			_lists = new List<TopScoreEntry>[listCount];
			for (int i = 0; i < listCount; ++i)
				_lists[i] = new List<TopScoreEntry>();
		}

		/// <summary>
		/// A lower score than the gamertag's own, or one below a full list, is dropped. A score
		/// equal to others goes after them.
		/// </summary>
		public void addEntry(int listIndex, TopScoreEntry entry)
		{
			List<TopScoreEntry> list = _lists[listIndex];
			int old = list.FindIndex(e => e.Gamertag == entry.Gamertag);
			if (old >= 0)
			{
				if (list[old].Score >= entry.Score)
					return;
				list.RemoveAt(old);
			}

			int pos = 0;
			while (pos < list.Count && list[pos].Score >= entry.Score)
				++pos;
			if (pos >= _max_entries)
				return;
			list.Insert(pos, entry);
			if (list.Count > _max_entries)
				list.RemoveAt(list.Count - 1);
		}

		/// <summary>
		/// Rank from 1, or 0 when the gamertag is not in the list.
		/// </summary>
		public int getGamertagRank(int listIndex, string gamertag)
		{
			return _lists[listIndex].FindIndex(e => e.Gamertag == gamertag) + 1;
		}

		public int getLastPageFromFullList(int listIndex, int pageSize)
		{
			int count = _lists[listIndex].Count;
			return count == 0 ? 0 : (count - 1) / pageSize;
		}

		/// <summary>
		/// Fills page with the entries of page pageIndex, page.Length a page; slots past the end
		/// of the list are null.
		/// </summary>
		public void fillPageFromFullList(int listIndex, int pageIndex, TopScoreEntry[] page)
		{
			List<TopScoreEntry> list = _lists[listIndex];
			for (int i = 0; i < page.Length; ++i)
			{
				int idx = pageIndex * page.Length + i;
				page[i] = idx < list.Count ? list[idx] : null;
				if (page[i] != null)
					page[i].RankAtLastPageFill = idx + 1;
			}
		}

		/// <summary>
		/// Fills the page holding the gamertag, the first one when it is not ranked, and returns
		/// its index.
		/// </summary>
		public int fillPageThatContainsGamertagFromFullList(int listIndex, TopScoreEntry[] page, string gamertag)
		{
			int rank = getGamertagRank(listIndex, gamertag);
			int page_index = rank > 0 ? (rank - 1) / page.Length : 0;
			fillPageFromFullList(listIndex, page_index, page);
			return page_index;
		}

		public void save(BinaryWriter writer)
		{
			writer.Write(_lists.Length);
			foreach (List<TopScoreEntry> list in _lists)
			{
				writer.Write(list.Count);
				foreach (TopScoreEntry e in list)
				{
					writer.Write(e.Gamertag);
					writer.Write(e.Score);
					writer.Write(e.Level);
				}
			}
		}

		/// <summary>
		/// Replaces the lists with the ones read.
		/// </summary>
		public void load(BinaryReader reader)
		{
			int nb_lists = reader.ReadInt32();
			for (int li = 0; li < nb_lists; ++li)
			{
				if (li < _lists.Length)
					_lists[li].Clear();
				int count = reader.ReadInt32();
				for (int i = 0; i < count; ++i)
				{
					TopScoreEntry e = new TopScoreEntry(reader.ReadString(), reader.ReadInt32(), reader.ReadInt32());
					if (li < _lists.Length)
						addEntry(li, e);
				}
			}
		}
	}
}
